/*
 * Backs a view for editing custom paper sizes. It holds a list of the repository's custom papers
 * headed by a "new" placeholder, a selected entry, and an editable copy of that entry shown in a
 * chosen unit. Selecting an entry copies it into m_detailsPrintSize, which stores sizes in
 * millimetres; DetailsPrintSizeX and DetailsPrintSizeY convert to and from the current unit, so a
 * change of unit only re-raises notifications. Saving validates the edited copy and hands a new
 * Paper to the repository, whose list-change event rebuilds the list; OnDispose removes that
 * subscription.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TorleTec.Utils;
using System.Collections.ObjectModel;
using SolvoDex.Model;
using SolvoDex.Utils;

namespace SolvoDex.ViewModel
{
    public class PrintSizesViewModel : ViewModelBase
    {
        PaperRepository m_paperRepository;
		private readonly ObservableCollection<PrintSize> mAllPrintSizes;
        private ObservableCollection<PrintSize> m_customPrintSizes;
        /// <summary>
        /// Placeholder that always heads the list: it is named with the localized "new" text and
        /// sized 0 by 0, and CopyToDetails and DetailsPrintSizeName compare against it.
        /// </summary>
        private PrintSize m_newPrintSize = new PrintSize(Constants.getLiteralString("litNew"), Paper.PaperStandard.CUSTOM, 0, 0, PrintSize.EType.REAL);

        private PrintSize m_currentPrintSize;
        /// <summary>
        /// Edit buffer behind the detail fields; it is a separate object, so edits do not touch the
        /// listed PrintSize that was copied into it.
        /// </summary>
        private PrintSize m_detailsPrintSize = new PrintSize("", Paper.PaperStandard.CUSTOM, 0, 0, PrintSize.EType.REAL);

        private ObservableCollection<Unit> m_units;
        private Unit m_currentUnit;
	
        public PrintSizesViewModel(PaperRepository paperRepository, ObservableCollection<PrintSize> mAllPrintSizes)
        {
            m_paperRepository = paperRepository;
			this.mAllPrintSizes = mAllPrintSizes;
            m_paperRepository.CustomPaperListChanged += new CustomPaperAddedHandler(PaperRepository_CustomPaperListChanged);

            m_customPrintSizes = new ObservableCollection<PrintSize>();
            BuildPrintSizesList();

            m_units = new ObservableCollection<Unit>();
            m_units.Add(new Unit(Constants.getLiteralString("litMM"), Unit.Standard.MM));
            m_units.Add(new Unit(Constants.getLiteralString("litInches"), Unit.Standard.INCH));
            // MM is the first entry, so sizes start out in millimetres.
            m_currentUnit = m_units[0];
        }

        /// <summary>
        /// Appends to the existing collection, so callers must clear it first. It also resets the
        /// selection to the placeholder by writing the field directly, which skips CopyToDetails
        /// and the change notification.
        /// </summary>
        private void BuildPrintSizesList()
        {
            m_customPrintSizes.Add(m_newPrintSize);      
            m_currentPrintSize = m_customPrintSizes[0];
            foreach (Paper customPaper in m_paperRepository.CustomPapers)
            {
                m_customPrintSizes.Add(new PrintSize(customPaper.Name, customPaper.Standard, customPaper.cx, customPaper.cy, PrintSize.EType.REAL));
            }
        }
        
        /// <summary>
        /// Rebuilds the list. When event data is present, the entry whose name matches e.Paper.Name
        /// is selected through the setter, which refreshes the details and returns before
        /// PrintSizes is raised; the collection still raises its own events for Clear and Add.
        /// </summary>
        private void PaperRepository_CustomPaperListChanged(object sender, PaperEventArgs e)
        {
            m_customPrintSizes.Clear();
            BuildPrintSizesList();

            //After delete we don't need to ask for current paper sizes
            if (e != null)
            {
                foreach (PrintSize printSize in m_customPrintSizes)
                {
                    if (printSize.Name == e.Paper.Name)
                    {
                        CurrentPrintSize = printSize;
                        return;
                    }
                }
            }

            // Reached when e is null or no name matched; the selection is then the placeholder,
            // set without refreshing the details.
            OnPropertyChanged("PrintSizes");
        }

        public PrintSize CurrentPrintSize
        {
            get { return m_currentPrintSize; }
            set
            {
                m_currentPrintSize = value;
                CopyToDetails(m_currentPrintSize);
                OnPropertyChanged("CurrentPrintSize");
            }
        }

        /// <summary>
        /// A null entry clears the details. The placeholder copies its size and standard but leaves
        /// the name empty for a new one to be typed. Sizes are converted to the current unit here
        /// and back to millimetres inside the X and Y setters.
        /// </summary>
        public void CopyToDetails(PrintSize printSize)
        {
            if (printSize == null)
            {
                DetailsPrintSizeName = "";
                DetailsPrintSizeX = DetailsPrintSizeY = 0;
            }
            else 
            {
                if (printSize != m_newPrintSize)
                {
                    DetailsPrintSizeName = printSize.Name;
                }
                else
                {
                    DetailsPrintSizeName = "";
                }
                m_detailsPrintSize.Standard = printSize.Standard;
                DetailsPrintSizeX = Unit.Convert(printSize.SizeMM.Width, Unit.Standard.MM, m_currentUnit.UnitStandard);
                DetailsPrintSizeY = Unit.Convert(printSize.SizeMM.Height, Unit.Standard.MM, m_currentUnit.UnitStandard);
            }
        }

        public string DetailsPrintSizeName
        {
            get { return m_detailsPrintSize.Name; }
            set
            {
                // A name equal to the placeholder's localized text is stored as empty, so
                // ValidateInput rejects it as an empty name.
                if (value != m_newPrintSize.Name)
                {
                    m_detailsPrintSize.Name = value;
                }
                else
                {
                    m_detailsPrintSize.Name = "";
                }
                OnPropertyChanged("DetailsPrintSizeName");
            }
        }

        public ObservableCollection<Unit> Units { get { return m_units; } }
        public Unit CurrentUnit
        {
            get { return m_currentUnit; }
            set
            {
                // Assigning the current unit again does nothing; otherwise only notifications are
                // raised, because the stored sizes stay in millimetres and the getters convert on
                // read.
                if (value != m_currentUnit)
                {
                    m_currentUnit = value;
                    OnPropertyChanged("CurrentUnit");
                    OnPropertyChanged("DetailsPrintSizeX");
                    OnPropertyChanged("DetailsPrintSizeY");
                }
            }
        }

        public double DetailsPrintSizeX
        {
            get { return m_detailsPrintSize == null ? 0 : Unit.Convert(m_detailsPrintSize.SizeMM.Width, Unit.Standard.MM, m_currentUnit.UnitStandard); }
            set
            {
                // Converts and replaces only the width; the height is carried over unchanged from
                // the current size.
                m_detailsPrintSize.SizeMM = new Size(Unit.Convert(value, m_currentUnit.UnitStandard, Unit.Standard.MM), m_detailsPrintSize.SizeMM.Height);
                OnPropertyChanged("DetailsPrintSizeX");
            }
        }
        public double DetailsPrintSizeY
        {
            get { return m_detailsPrintSize == null ? 0 : Unit.Convert(m_detailsPrintSize.SizeMM.Height, Unit.Standard.MM, m_currentUnit.UnitStandard); }
            set
            {
                m_detailsPrintSize.SizeMM = new Size(m_detailsPrintSize.SizeMM.Width, Unit.Convert(value, m_currentUnit.UnitStandard, Unit.Standard.MM));
                OnPropertyChanged("DetailsPrintSizeY");
            }
        }

        public bool ShowANSI { get; set; }
        public bool ShowISOA { get; set; }
        public bool ShowISOB { get; set; }
        public bool ShowArch { get; set; }
        public bool ShowJIS { get; set; }

        public ObservableCollection<PrintSize> PrintSizes {get {return m_customPrintSizes;}}
        /// <summary>
        /// Removing a newly created delegate works because delegates with the same target and
        /// method compare equal; without this, the repository keeps this view model reachable and
        /// keeps calling it.
        /// </summary>
        protected override void OnDispose()
        {
            m_paperRepository.CustomPaperListChanged -= new CustomPaperAddedHandler(PaperRepository_CustomPaperListChanged);
        }

        #region Save
        private RelayCommand m_saveCustomPrintSizeCommand;
        public ICommand SaveCustomPrintSizeCommand
        {
            get
            {
                return (m_saveCustomPrintSizeCommand) ?? (m_saveCustomPrintSizeCommand = new RelayCommand(param => SaveCustomPrintSize()));
            }
        }

        /// <summary>
        /// Saves with the standard CUSTOM and the millimetre sizes from the details, whatever
        /// standard was copied from the selected entry.
        /// </summary>
        private void SaveCustomPrintSize()
        {
            if (ValidateInput())
            {
                m_paperRepository.SaveCustomPaper(new Paper(m_detailsPrintSize.Name, Paper.PaperStandard.CUSTOM, m_detailsPrintSize.SizeMM.Width, m_detailsPrintSize.SizeMM.Height));
            }
        }        

        /// <summary>
        /// Runs all three checks, joins their messages, and shows a single warning box titled with
        /// the configured application name when any check fails.
        /// </summary>
        private bool ValidateInput()
        {
            bool valid = true;
            string strMessage = string.Empty;

            if (string.IsNullOrEmpty(m_detailsPrintSize.Name))
            {
                strMessage = Constants.getLiteralString("litPrintSizeEmpty");
                valid = false;
            }

            if ((DetailsPrintSizeX <= 0) || (DetailsPrintSizeY <= 0))
            {
                // A newline is added only after an earlier message, so a single failure shows one
                // line with no leading break.
                strMessage = (strMessage.Trim().Length <= 0 ? strMessage : (strMessage + System.Environment.NewLine));
                strMessage += Constants.getLiteralString("litPrintSizeAreaNotValid");
                valid = false;
            }

            // Names are compared lowercased and trimmed against both standard and custom papers,
            // so " Foo " clashes with an existing "foo"; saving an existing custom paper under its
            // own name is therefore reported as in use.
            if ((m_paperRepository.StandardPapers.Count(x => x.Name.ToLower().Trim() == m_detailsPrintSize.Name.ToLower().Trim()) > 0)
                || (m_paperRepository.CustomPapers.Count(x => x.Name.ToLower().Trim() == m_detailsPrintSize.Name.ToLower().Trim()) > 0))
            {
                strMessage = (strMessage.Trim().Length <= 0 ? strMessage : (strMessage + System.Environment.NewLine));
                strMessage += Constants.getLiteralString("litPrintSizeInUse");
                valid = false;
            }

            if (!valid)
            {
                var message = ConfigMgr.Instance.ReadString("/Config/Values/AppPrettyName");
                MessageBoxButton messageBoxButtons = MessageBoxButton.OK;
                MessageBoxImage icon = MessageBoxImage.Warning;
                SolvoDexMessageBox.Show(strMessage, message, messageBoxButtons, icon);
            }

            return valid;
        }
        #endregion Save


        #region Delete
        private RelayCommand m_deleteCustomPrintSizeCommand;
        public ICommand DeleteCustomPrintSizeCommand
        {
            get
            {
                return (m_deleteCustomPrintSizeCommand) ?? (m_deleteCustomPrintSizeCommand = new RelayCommand(param => DeleteCustomPrintSize()));
            }
        }

        /// <summary>
        /// Deletes by the selected entry's name through the repository; the list here is not edited
        /// directly and is rebuilt by the change handler.
        /// </summary>
        private void DeleteCustomPrintSize()
        {
            m_paperRepository.DeleteCustomPaper(m_currentPrintSize.Name);
        }
        #endregion Delete
    }
}
