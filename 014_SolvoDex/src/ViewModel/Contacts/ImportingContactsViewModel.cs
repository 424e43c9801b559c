/*
 * Runs a prepared list of contact import actions against the controller's server on a
 * BackgroundWorker. Import starts the worker; DoWork adds each contact or sets its name, and
 * reports a percentage and an n/total string. The worker's completion handler clears IsImporting
 * and shows either the error or the ok message. Failures are collected in the showError field
 * during the run and published through ShowError only at completion. CancelImport stops the loop
 * before its next action and runs the controller's EndCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using SolvoDex.Model.Contacts.ContactsUtils;
using TorleTec.Utils;

namespace SolvoDex.ViewModel.Contacts
{
    public class ImportingContactsViewModel : ContactsBaseViewModel
    {
        /// <summary>
        /// Enumerated twice per run, once to count and once to process.
        /// </summary>
        private IEnumerable<ContactImportAction> importActions;
        private BackgroundWorker importWorker;

        /* Commands */
        private RelayCommand importCommand;
        private RelayCommand cancelImportCommand;

        public ImportingContactsViewModel(IContactsManagerController controller, IEnumerable<ContactImportAction> importActions) : base(controller)
        {
            this.importActions = importActions;
            // Backing fields are set directly, so no PropertyChanged fires during construction.
            isImporting = false;
            showError = false;
            showOk = false;

            /* Worker for importing contacts on the background */
            importWorker = new BackgroundWorker();
            // ReportProgress throws unless this is true.
            importWorker.WorkerReportsProgress = true;
            importWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(importWorker_RunWorkerCompleted);
            importWorker.ProgressChanged += new ProgressChangedEventHandler(importWorker_ProgressChanged);
            importWorker.DoWork += new DoWorkEventHandler(importWorker_DoWork);
        }

        #region properties
        /* Is contacts importing from the file? */
        private bool isImporting;
        public bool IsImporting
        {
            get
            {
                return isImporting;
            }
            set
            {
                isImporting = value;
                OnPropertyChanged("IsImporting");
            }
        }

        /* In this view we may show different types of messages, 
         * here are flags for when to show error messages
         * and importing ok messages
         */
        private bool showError;
        /// <summary>
        /// DoWork writes the backing field, not this property, so the view learns of errors only
        /// when the completion handler sets it.
        /// </summary>
        public bool ShowError
        {
            get
            {
                return showError;
            }
            set
            {
                showError = value;
                OnPropertyChanged("ShowError");
            }
        }

        private bool showOk;
        public bool ShowOk
        {
            get
            {
                return showOk;
            }
            set
            {
                showOk = value;
                OnPropertyChanged("ShowOk");
            }
        }

        /* For the progress bar */
        private int importingProgress;
        public int ImportingProgress
        {
            get
            {
                return importingProgress;
            }
            set
            {
                importingProgress = value;
                OnPropertyChanged("ImportingProgress");
            }
        }

        private string completionString;
        public string CompletionString
        {
            get
            {
                return completionString;
            }
            set
            {
                completionString = value;
                OnPropertyChanged("CompletionString");
            }
        }

        private bool cancelImporting = false;
        private object cancelImportingLock = new object();
        /// <summary>
        /// Locked because the worker thread reads it before each action while the UI thread may set
        /// it.
        /// </summary>
        public bool CancelImporting
        {
            get
            {
                lock (cancelImportingLock)
                {
                    return cancelImporting;
                }
            }
            set
            {
                lock (cancelImportingLock)
                {
                    cancelImporting = value;
                }
            }
        }
        #endregion

        #region commands
        public ICommand ImportCommand
        {
            get
            {
                // Created on first access and then reused, so bindings keep one command instance.
                if (importCommand == null)
                {
                    importCommand = new RelayCommand
                         (
                          param => Import(),
                          param => CanImport()
                         );
                }
                return importCommand;
            }
        }

        public ICommand CancelImportCommand
        {
            get
            {
                if (cancelImportCommand == null)
                {
                    cancelImportCommand = new RelayCommand
                         (
                          param => CancelImport(),
                          param => CanCancelImport()
                         );
                }
                return cancelImportCommand;
            }
        }
        #endregion

        #region command actions
        public bool CanImport()
        {
            // Disabled while a run is in progress, since RunWorkerAsync throws on a busy worker.
            return !importWorker.IsBusy;
        }
        public void Import()
        {
            IsImporting = true;
            // Cleared so a cancel from an earlier run does not stop this one before its first
            // action.
            cancelImporting = false;
            importWorker.RunWorkerAsync();
        }

        public bool CanCancelImport()
        {
            return true;
        }

        public void CancelImport()
        {
            CancelImporting = true;
            // A server call already under way finishes; the worker stops before the next action.
            Controller.EndCommand.Execute(null);
            
        }
        #endregion

        #region worker callbacks
        private void importWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsImporting = false;
            // Runs after DoWork returns, also after a cancel, which then still ends in ShowOk if
            // no action failed.
            if (showError == true)
            {
                ShowError = true;
            }
            else
            {
                ShowOk = true;
            }
        }

        private void importWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ImportingProgress = e.ProgressPercentage;
        }

        private void importWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            bool hadError = false;
            bool nameError = false;
            // Held as float so the percent below avoids integer division: 3 of 8 gives 37.5,
            // truncated to 37. With no actions the loop never runs, so a total of 0 is never
            // divided by.
            float total = importActions.Count<ContactImportAction>();
            float processed = 0;
            CompletionString = processed.ToString() + "/" + total.ToString();
            foreach (ContactImportAction action in importActions)
            {
                if (CancelImporting == true)
                {
                    break;
                }
                try
                {
                    switch (action.Action)
                    {
                        // A true return from AddContactWithName counts as a failure here.
                        case ContactImportAction.ActionEnum.Add:
                            hadError = Controller.Server.AddContactWithName(action.Contact.Email, action.Contact.FirstName, action.Contact.LastName);
                            if(hadError == true)
                            {
                                showError = true;
                            }
                            break;
                        // Same rule for SetContactName; any other Action value falls through the
                        // switch and is only counted.
                        case ContactImportAction.ActionEnum.Update:
                            nameError = Controller.Server.SetContactName(action.Contact.Email, action.Contact.FirstName, action.Contact.LastName);
                            if(nameError == true)
                            {
                                showError = true;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A throw is logged and flagged but does not stop the loop.
                    showError = true;
                    System.Diagnostics.Trace.WriteLine("Error importing contacts " + ex.ToString());
                }
                // Counted whether the action succeeded or failed, so progress reaches 100 for a
                // full run.
                processed++;
                importWorker.ReportProgress((int)(processed / total * 100d));
                CompletionString = processed.ToString() + "/" + total.ToString();
            } // e.o. foreach
        }
        #endregion
    }
}
