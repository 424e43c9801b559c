using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Navigation;
using SolvoDex;
using SolvoDex.Model;
using SolvoDex.Model.Contacts;
using SolvoDex.ViewModel;
using SolvoDex.ViewModel.Contacts;
using TorleTec.Utils;

namespace GalbeLix.Contacts
{
    /// <summary>
    /// A controller for passing between the differents windows of the contacts manager
    /// </summary>
    public class ContactsManagerController : IContactsManagerController
    {
        /// <summary>
        /// Enumerator with the differents states of the controller
        /// </summary>
        public enum ControllerState {
            /// <summary>
            /// Controller not started
            /// </summary>
            NotStarted, 
            /// <summary>
            /// The controller is in the state to select a CSV file for loading Contacts
            /// </summary>
            SelectingCSVFile, 
            /// <summary>
            /// A CSV file is loaded, adjusting settings and parsing it into contacts
            /// </summary>
            ParsingCSVFile, 
            /// <summary>
            /// A CSV file has been parsed and conflicts were detected. They must be resolved
            /// </summary>
            ResolvingConflicts, 
            /// <summary>
            /// When from a CSV file, all contacts are parsed and conflicts are solved, import actions are ready
            /// </summary>
            Importing, 
            /// <summary>
            /// End of the controller
            /// </summary>
            END
        };

        private ServerConnection server; //The server to import contacts
        private ControllerState state; //The current state of the controller
        private RelayCommand startCommand;
        private RelayCommand parseCSVCommand;
        private RelayCommand reSelectCSVFileCommand;
        private RelayCommand detectConflictsCommand;
        private RelayCommand importCommand;
        private RelayCommand endCommand;
        private NavigationWindow navigationWindow;

        /// <summary>
        /// Constructor of the ContactsManagerController
        /// </summary>
        /// <param name="server"></param>
        public ContactsManagerController(ServerConnection server)
        {
            this.state = ControllerState.NotStarted;
            this.navigationWindow = new ContactsManagerWindow();
            this.server = server;            
        }

        /// <summary>
        /// Gets the current state of the controller
        /// </summary>
        public ControllerState State
        {
            get { return this.state; }
        }

        /// <summary>
        /// Gets the navigationWindow of the ContactsManager controller
        /// </summary>
        public NavigationWindow NavigationWindow
        {
            get { return this.navigationWindow; }
        }

        /// <summary>
        /// Gets the server to import contacts
        /// </summary>
        public ServerConnection Server
        {
            get { return this.server; }
        }

        /// <summary>
        /// Gets or sets the content of the navigation window
        /// </summary>
        public Page Content
        {
            get { return this.navigationWindow.Content as Page; }
            set {
                System.Windows.Window owner = navigationWindow.Owner;
                if (owner != null)
                {
                    navigationWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                    // Centres the page on the owner; e.g. owner 800 high at Top 100 with a 400
                    // high page gives Top 300.
                    navigationWindow.Top = ((owner.Height - value.Height) / 2) + owner.Top;
                    navigationWindow.Left = ((owner.Width - value.Width) / 2) + owner.Left;
                }
                // The window takes the page's own Width and Height, so each page must set explicit
                // sizes or they are NaN.
                navigationWindow.Width = value.Width;
                navigationWindow.Height = value.Height;
                this.navigationWindow.Content = value;
            }
        }   

        /// <summary>
        /// Gets the Command to Start the controller
        /// </summary>
        public ICommand StartCommand
        {
            get
            {
                if (this.startCommand == null)
                {
                    this.startCommand = new RelayCommand(param => Start(),
                        param => CanStart());
                }
                return this.startCommand;
            }
        }

        /// <summary>
        /// Gets the Command to ParseCSV, which causes to transition to the parsing CSV state
        /// </summary>
        public ICommand ParseCSVCommand
        {
            get
            {
                if (this.parseCSVCommand == null)
                {
                    this.parseCSVCommand = new RelayCommand(param => ParseCSV(),
                        param => CanParseCSV());
                }
                return this.parseCSVCommand;
            }
        }

        /// <summary>
        /// Gets the Command to select another CSV file while parsing the settings
        /// </summary>
        public ICommand ReSelectCSVFileCommand
        {
            get
            {
                if (this.reSelectCSVFileCommand == null)
                {
                    this.reSelectCSVFileCommand = new RelayCommand(param => ReSelectCSV(),
                        param => CanReSelectCSV());
                }
                return this.reSelectCSVFileCommand;
            }
        }

        /// <summary>
        /// Gets the Command to Detect the conflicts for importing the contacts from a CSV file
        /// </summary>
        public ICommand DetectConflictsCommand
        {
            get
            {
                if (this.detectConflictsCommand == null)
                {
                    this.detectConflictsCommand = new RelayCommand(param => DetectConflicts(),
                        param => CanDetectConflicts());
                }
                return this.detectConflictsCommand;
            }
        }

        /// <summary>
        /// Gets the Command to import a list of ContactImportAction
        /// </summary>
        public ICommand ImportCommand
        {
            get
            {
                if (this.importCommand == null)
                {
                    this.importCommand = new RelayCommand(param => Import(), param => CanImport());
                }
                return this.importCommand;
            }
        }

        /// <summary>
        /// Gets the Command when the importing finishes, it ends the controller and closes the window
        /// </summary>
        public ICommand EndCommand
        {
            get
            {
                if (this.endCommand == null)
                {
                    this.endCommand = new RelayCommand(param => End(), param => CanEnd());
                }
                return this.endCommand;
            }
        }

        /// <summary>
        /// Returns true if the controller can be started
        /// </summary>
        /// <returns>true if the controller is in the NotStarted state</returns>
        public bool CanStart()
        {
            // Only the first Start succeeds; a controller cannot be restarted after END.
            if (this.State == ControllerState.NotStarted)
                return true;
            return false;
        }

        /// <summary>
        /// Go to the starting state, to select a CSVFile
        /// </summary>
        public void Start()
        {
            Page content = new CSVSelectFile();
            content.DataContext = new CSVSelectFileViewModel(this);
            this.Content = content;
            // State is set before ShowDialog, which blocks until the window closes; the other
            // transitions run inside that call.
            this.state = ControllerState.SelectingCSVFile;
            this.navigationWindow.ShowDialog();
        }

        /// <summary>
        /// Returns true when in the state SelectCSVFile and content loaded
        /// </summary>
        public bool CanParseCSV()
        {
            if (this.State == ControllerState.SelectingCSVFile)
            {
                // Guards the ParseCSV step, which reads the current page's DataContext as a
                // CSVSelectFileViewModel.
                if (this.Content == null)
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Load the settings of a CSV and loads it, go to settings state
        /// </summary>
        public void ParseCSV()
        {
            // Assumes the current page is CSVSelectFile; any other DataContext makes the cast
            // yield null and the access throw.
            CSVContactsImporter parser = (this.Content.DataContext as CSVSelectFileViewModel).Parser;
            string fileName = (this.Content.DataContext as CSVSelectFileViewModel).FileName;
            Page content = new CSVSettings();
            // The file name is passed on so that ReSelectCSV can bring it back to the selection
            // page.
            content.DataContext = new CSVSettingsViewModel(parser, this, fileName);
            this.Content = content;
            this.state = ControllerState.ParsingCSVFile;
        }

        /// <summary>
        /// Returns true if in ParsingCSVFile state
        /// </summary>
        public bool CanDetectConflicts()
        {
            if (this.State == ControllerState.ParsingCSVFile)
                return true;
            return false;
        }

        /// <summary>
        /// From the state ParsingCSVFile goes to the state SelectingCSVFile
        /// </summary>
        public void ReSelectCSV()
        {
            // Reuses the file name so the selection page reopens with the previously chosen file.
            string fileName = (this.Content.DataContext as CSVSettingsViewModel).FileName;
            Page content = new CSVSelectFile();
            content.DataContext = new CSVSelectFileViewModel(this, fileName);
            this.Content = content;
            this.state = ControllerState.SelectingCSVFile;
        }

        /// <summary>
        /// Returns true if in the state ParsingCSVFile
        /// </summary>
        public bool CanReSelectCSV()
        {
            if (this.State == ControllerState.ParsingCSVFile)
                return true;
            return false;
        }

        /// <summary>
        /// Go to ResolvingConflicts state, sets the conflicts to the view
        /// </summary>
        public void DetectConflicts()
        {
            IEnumerable<SolvoDex.Model.Contacts.ContactsUtils.ContactConflict> conflicts = (this.Content.DataContext as CSVSettingsViewModel).Conflicts;
            IEnumerable<AppDataWrapperNS.HeleniContactWrapper> contacts = (this.Content.DataContext as CSVSettingsViewModel).Contacts;
            // Count() enumerates the sequence; with zero conflicts the resolution page is skipped.
            if (conflicts.Count() > 0)
            {
                Page content = new ResolveConflicts();
                content.DataContext = new ResolveConflictsViewModel(this, conflicts, contacts);
                this.Content = content;
                this.state = ControllerState.ResolvingConflicts;
            }
            else //If no conflicts, go directly to import contacts without solving them
            {
                Page content = new ImportingContacts();
                //Create a list of contacts import actions adding every contact
                List<SolvoDex.Model.Contacts.ContactsUtils.ContactImportAction> importActions = new List<SolvoDex.Model.Contacts.ContactsUtils.ContactImportAction>();
                // With no conflicts every parsed contact becomes an add action; an empty contact
                // list gives an empty import.
                foreach (AppDataWrapperNS.HeleniContactWrapper contact in contacts)
                {
                    SolvoDex.Model.Contacts.ContactsUtils.ContactImportAction action = new SolvoDex.Model.Contacts.ContactsUtils.ContactImportAction();
                    action.Action = SolvoDex.Model.Contacts.ContactsUtils.ContactImportAction.ActionEnum.add;
                    action.Contact = contact;
                    importActions.Add(action);
                }
                content.DataContext = new ImportingContactsViewModel(this, importActions);
                this.Content = content;
                // State must be Importing before ImportCommand runs, because the view model may
                // call back into the controller, e.g. EndCommand.
                this.state = ControllerState.Importing;
                (content.DataContext as ImportingContactsViewModel).ImportCommand.Execute(null);
            }
        }

        /// <summary>
        /// Returns true when the controller is in ResolvingConflicts state
        /// </summary>
        public bool CanImport()
        {
            // Import reads the ResolveConflictsViewModel, so it is allowed only from the conflict
            // resolution page.
            if (this.State == ControllerState.ResolvingConflicts)
                return true;
            return false;
        }

        /// <summary>
        /// Go to importing state, passing the import actions to the view
        /// </summary>
        public void Import()
        {
            IEnumerable<SolvoDex.Model.Contacts.ContactsUtils.ContactImportAction> importActions = (this.Content.DataContext as ResolveConflictsViewModel).ImportActions;
            Page content = new ImportingContacts();
            content.DataContext = new ImportingContactsViewModel(this, importActions);
            this.Content = content;
            // Importing starts at once, without further user input, once the page is shown.
            this.state = ControllerState.Importing;
            (content.DataContext as ImportingContactsViewModel).ImportCommand.Execute(null);
        }

        /// <summary>
        /// Returns true
        /// </summary>
        public bool CanEnd()
        {
            // End is allowed from any state, so the user can close the wizard at any step.
            return true;
        }

        /// <summary>
        /// Set the state to END and close the window
        /// </summary>
        public void End()
        {
            this.state = ControllerState.END;
            // Closing the window ends ShowDialog in Start, returning control to the caller.
            this.navigationWindow.Close();
        }
    }
}
