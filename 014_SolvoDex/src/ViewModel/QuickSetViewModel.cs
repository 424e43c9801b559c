using System.Collections.ObjectModel;
using System.Windows.Controls;
using SolvoDex.Model;

namespace SolvoDex.ViewModel
{
    /// <summary> 
    /// VM for the Quickset View 
    /// </summary>
    public class QuickSetViewModel : TorleTec.Utils.ViewModelBase
    {
        #region Constructor and initializations

        /// <summary>
        /// Quickset View Model constructor
        /// </summary>
        public QuickSetViewModel(MainWindowViewModel mainWindowViewModel)
        {
            this.mainWindowViewModel = mainWindowViewModel;

            LoadQuickSet();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Quickset List property
        /// </summary>
        public virtual ObservableCollection<QuickSet> QuickSetListUI
        {
            // The list is never filled here and remains null unless a caller assigns it. Assigning
            // it raises no change notification.
            get
            {
                return m_quickSetListUI;
            }
            set
            {
                m_quickSetListUI = value;
            }
        }


        /// <summary>
        /// The first element of the Quickset list
        /// </summary>
        public virtual QuickSet FirstItem
        {
            // Null until SetFirstElement is called; it does not follow later changes to the list.
            get
            {
                return m_FirstElement;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads all settings from Local Service through property manager
        /// </summary>
        private void LoadQuickSet()
        {

        }

        /// <summary>
        /// Aad settings in the list
        /// </summary>
        public void AddSetting()
        {

        }

        /// <summary>
        /// Delete settings in the list
        /// </summary>
        public void DeleteSetting()
        {

        }

        /// <summary>
        /// This method will get the settings
        /// </summary>
        public void GetSettings()
        {

        }

        /// <summary>
        /// Sets the first element of the Quickset List
        /// </summary>
        public void SetFirstElement()
        {
            // A null or empty list clears the first element rather than keeping the previous one.
            if (m_quickSetListUI != null && m_quickSetListUI.Count > 0)
            {
                m_FirstElement = m_quickSetListUI[0];
            }
            else
            {
                m_FirstElement = null;
            }
        }

        /// <summary>
        /// Sets the values that the DDLs will have as a result.
        /// </summary>
        /// <param name="e">The selected value of the DLL that is causing this method to be invoked.</param>
        public void SetValues(SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Sets the default values of the DDLs
        /// </summary>
        public void SetValues()
        {
            
        }

        #endregion

        #region Private Members

        QuickSet m_FirstElement;

        ObservableCollection<QuickSet> m_quickSetListUI;

        MainWindowViewModel mainWindowViewModel;
     
        #endregion
    }
}
