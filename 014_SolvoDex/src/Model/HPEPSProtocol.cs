using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace SolvoDex.Model
{
    /// <summary>
    /// Class for parsing and populating the URI used when launching the application using the hpeps protocol
    /// </summary>
    public class HPEPSProtocol
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the HPEPSProtocol class. Initializes a ReadOnlyCollection containing the names of the jobs passed by the uri.
        /// </summary>
        public HPEPSProtocol()
        {
            m_fileListInUrl = new List<string>();
            EventID = string.Empty;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Read-Only property who returns a reserved a named set of incoming private url for unnamed package files
        /// </summary>
        public ReadOnlyCollection<string> FileListInUrl { get { return m_fileListInUrl.AsReadOnly(); } }

        /// <summary>
        /// Property for accessing the Event id info into the url.
        /// </summary>
        public string EventID { get; private set; }
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Parses the URL data
        /// </summary>
        /// <param name="url">The URI containing information to parse.</param>
        /// <returns>true if URL parsing was successful; otherwise, false.</returns>
        public bool Parse(string url)
        {
            bool bRes = false;
            try
            {
                // An invalid or relative string throws UriFormatException here, which is caught
                // below and leaves the result false.
                Uri uri = new Uri(url);

                bRes = true;

                // Only the hpeps scheme is accepted; the other checks still run, but the result is
                // forced false in the first branch.
                if (uri.Scheme != "hpeps")
                {
                    bRes = false;
                }

                // Segments for "/event/print/abc" are "/", "event/", "print/", "abc", so a length
                // of 4 means exactly one id segment follows; a trailing slash or extra level fails
                // the match.
                if (bRes && uri.AbsolutePath.StartsWith(@"/event/print/") && uri.Segments.Length == 4)
                {
                    // Get eventID if present
                    EventID = uri.Segments[3];

                    // if event id is present, look for file list and populate export data
                    bRes = ExtractFilesIfAvailable(uri);
                }
                else if ((uri.Host == "") && (!string.IsNullOrEmpty(uri.LocalPath)) && File.Exists(uri.LocalPath))
                {
                    // Unnamed package
                    m_fileListInUrl = new List<string> { uri.LocalPath };
                    bRes = true;
                }
                else
                {
                    bRes = false;
                }

            }
            catch(UriFormatException ue)
            {
                System.Diagnostics.Trace.WriteLine("UriFormatException at HPEPSProtocol.Parse: " + ue.Message);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Exception at HPEPSProtocol.Parse: " + e.Message);
            }

            // Base on result write appropriate traces
            if (bRes == false)
            {
                System.Diagnostics.Trace.WriteLine("Error parsing url: " + url);
            }

            return bRes;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Verify if there is file list in the Uri. if present, get the list.
        /// </summary>
        /// <param name="uri">a Uri to parse </param>
        /// <returns>true if success, false otherwise </returns>
        private bool ExtractFilesIfAvailable(Uri uri)
        {
            // A query that does not start with files= is ignored and the event id alone counts as
            // success.
            if (!(uri.Query.StartsWith(@"?files=")))
            {
                return true;
            }
            
            m_fileListInUrl = GetFileList(uri.Query);
            // An empty file list makes the whole parse fail.
            return m_fileListInUrl.Count > 0 ? true : false;
        }

        /// <summary>
        /// Split the query and generates a unique List<string> which contain a named set of file names
        /// </summary>
        /// <param name="query">a query to split</param>
        /// <returns>a List<string> esulting in an array of substrings</returns>
        private List<string> GetFileList(string query)
        {
            // Replace removes every occurrence of the prefix, not only the leading one. Names are
            // not URL-decoded here.
            string filenames = query.Replace(@"?files=", "");
            string[] files = filenames.Split(',');

            // Despite its name, the flag is true only when every name is non-empty; "a,,b" or a
            // trailing comma rejects the whole list.
            bool someFileEmpty = Array.TrueForAll<string>(files, file => { return file != string.Empty; });
            if (!someFileEmpty)
            {
                return new List<string>();
            }
            
            return new List<string>(files);
        }
        #endregion


        #region Private Members
        /// <summary>
        /// A list of the source files to the manager.Has one or more file names
        /// </summary>
        private List<string> m_fileListInUrl;
        #endregion
    }
}
