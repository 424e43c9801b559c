using System;
using System.Collections.Generic;

namespace GalbeZo.Model
{
    /// <summary>
    /// Metaclass describing information important to the setup of a single Print Job
    /// </summary>
    public class HPrintJob
    {
        //Private storage
        private String m_tempPath;
        private String m_printerName;
        private bool m_bDeleteFiles;
        /// <summary>
        /// Used as a set of file names; the values are always empty strings.
        /// </summary>
        private Dictionary<String, String> m_pdfList;

        /// <summary>
        /// Shared by all jobs and never reset, so ids are unique only within one load of the
        /// add-on. The pre-increment gives the first job the id 1.
        /// </summary>
        private static int m_globalJobId = 0;
        private int m_jobId;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strTempPath">Path used to store intermediate files such as pdfs</param>
        /// <param name="printerName">Printer name currently selected for output</param>
        /// <param name="bDeleteFiles">Should intermediate files be deleted? Usually not desirable for debug purposed</param>
        public HPrintJob(String strTempPath, String printerName, bool bDeleteFiles)
        {
            m_tempPath = strTempPath;
            m_printerName = printerName;
            m_bDeleteFiles = bDeleteFiles;
            m_pdfList = new Dictionary<string, string>();
            m_jobId = GenerateJobId();
        }

        private int GenerateJobId()
        {
            return ++m_globalJobId;
        }

        /// <summary>
        /// Add a PDF associated with this print job
        /// </summary>
        /// <param name="fileName">Name of the file to add to the print job</param>
        /// <returns>Whether the file was added</returns>
        public bool AddFile(String fileName)
        {
            bool bSuceeded = false;
            try
            {
                // Add throws ArgumentException on a duplicate name. A null name throws
                // ArgumentNullException, which derives from ArgumentException, so it is caught too
                // and reported as false.
                m_pdfList.Add(fileName, "");
                bSuceeded = true;
            }
            catch (ArgumentException )
            {
                //Duplicate key, the file is already part of the job
            }
            return bSuceeded;
        }

        #region Property Get/Set
        /// <summary>
        /// Property to set or get temp path for intermediate files
        /// </summary>
        public String TempPath
        {
            get
            {
                return m_tempPath;
            }
            set
            {
                m_tempPath = value;
            }
        }

        /// <summary>
        /// Property to set or get the intended destination printer for the print job
        /// </summary>
        public String PrinterName
        {
            get
            {
                return m_printerName;
            }
            set { m_printerName=value; }
        }

        /// <summary>
        /// Property to set or get whether the intermediate files in this print job should
        /// be deleted. Usually should be true.
        /// </summary>
        public bool DeleteFiles
        {
            get
            {
                return m_bDeleteFiles;
            }
            set
            {
                m_bDeleteFiles = value;
            }
        }

        /// <summary>
        /// Unique id of this print job
        /// </summary>
        /// <returns>Unique global ID</returns>
        public int JobId
        {
            get { return m_jobId; }
        }

        /// <summary>
        /// Get a list of files associated with this print job
        /// </summary>
        /// <returns>Dictionary of file names</returns>
        public Dictionary<String, String> GetFiles()
        {
            // Returns the live dictionary, not a copy, so changes made by the caller alter this
            // job's file list.
            return m_pdfList;
        }
        #endregion
    }
}
