/*
 * Base types for commands that carry a list of input files, plus the invoking application and the
 * target printer name. CommandBase owns the file list and exposes it only read-only.
 * CommandApplicationBase adds a constructor that copies those three values from another command,
 * and capability queries that answer false unless a subclass overrides them. SubmitNewFiles hands
 * each listed file to a CommandAddNewFile and stops at the first failure.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SolvoDex.Model
{
    public class CommandBase : ICommandBase
    {
        private List<InputFile> m_jobList = new List<InputFile>();

        public virtual ReadOnlyCollection<InputFile> JobList
        {
            // AsReadOnly wraps the live list, so later Add calls show through an already returned
            // collection.
            get { return m_jobList.AsReadOnly(); } 
            // The setter copies the incoming items, so the caller's collection is not shared.
            set { m_jobList = new List<InputFile>(value); } 
        }

        public void Add(InputFile inputFile)
        {
            m_jobList.Add(inputFile);
        }
        
        #region Properties
        public string InvokingApplication { get; set; }
        public string TargetPrinter { get; set; }
        #endregion
    }

    public class CommandApplicationBase : CommandBase, IApplicationCommand
    {
        protected CommandApplicationBase()
        {
        }

        protected CommandApplicationBase(ICommandBase command)
        {
            // Goes through the setter, so this command gets its own copy of the other command's
            // list.
            JobList = command.JobList;
            InvokingApplication = command.InvokingApplication;
            TargetPrinter = command.TargetPrinter;
        }

        public virtual bool Process()
        {
            return false;
        }

        public virtual bool IsLoginRequired()
        {
            return false;
        }

        public virtual bool RequiresUserAttention()
        {
            return false;
        }

        public virtual bool NotifyUser()
        {
            return false;
        }

        public virtual bool RequiresPreview()
        {
            return false;
        }

        public virtual bool RequiresUpload()
        {
            return false;
        }

        protected virtual bool SubmitNewFiles(SolvoDex.Controllers.IApplicationController appController)
        {
            foreach (InputFile file in JobList)
            {
                // Files after a failed one are never submitted; an empty list returns true.
                if (false == (new CommandAddNewFile(file, appController).Process()))
                    return false;
            }

            return true;
        }
    }
}
