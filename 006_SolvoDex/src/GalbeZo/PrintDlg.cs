using System;
using System.Windows.Forms;

namespace GalbeZo
{
    /// <summary>
    /// Class to allow user to select printer and pen mapping at plot-time
    /// </summary>
    public partial class PrintDlg : Form
    {
        /// <summary>
        /// Default constructor. Initializes all the drop down
        /// menu's and buttons
        /// </summary>
        public PrintDlg()
        {

            InitializeComponent();
           
        }

        /// <summary>
        /// Method to add a printer pc3Name to the
        /// combobox in the dialog
        /// </summary>
        /// <param name="pc3Name">PC3 Name, for example 'Default Windows System Printer.pc3'</param>
        /// <param name="bSelected">Indicates whether the parameter has been selected. This is a convienince parameter in case UI has a previous value set to select</param>
        public void AddPrinter(String pc3Name, bool bSelected)
        {
            
            // Items.Add returns the position where the item was placed, which is the value
            // SelectedIndex needs.
            int index = PC3ComboBox.Items.Add(pc3Name);
            // If several calls pass true, the last one decides the selection.
            if (bSelected)
            {
                PC3ComboBox.SelectedIndex = index;
            } 
        }

        /// <summary>
        /// Method to add a plotstyle table name to the
        /// combobox in the dialog
        /// </summary>
        /// <param name="plotStyle">CTB Name, for example 'grayscale.ctb'</param>
        /// <param name="bSelected">Indicates whether the parameter has been selected. This is a convienince parameter in case UI has a previous value set to select</param>
        public void AddPlotStyle(String plotStyle, bool bSelected)
        {

            int index = PlotStyleComboBox.Items.Add(plotStyle);
            if (bSelected)
            {
                PlotStyleComboBox.SelectedIndex = index;
            } 
        }

        /// <summary>
        /// Property to retrieve the currently selected printer
        /// </summary>
        /// <returns>Value from printer combobox</returns>
        public string Printer
        {
            get
            {
                // Returns an empty string, not null, when nothing is selected, including an empty
                // list. Text typed into the box without picking an item also counts as no
                // selection.
                if (PC3ComboBox.SelectedIndex < 0)
                    return "";
                else
                    return PC3ComboBox.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Property to retrieve the currently selected plotstyle table
        /// </summary>
        /// <returns>Value from plotstyle table combobox</returns>
        public string PlotStyle
        {
            get
            {
                // Same rule as Printer: an empty string when no item is picked.
                if (PlotStyleComboBox.SelectedIndex < 0)
                    return "";
                else
                    return PlotStyleComboBox.SelectedItem.ToString();
            }
        }
    }
}
