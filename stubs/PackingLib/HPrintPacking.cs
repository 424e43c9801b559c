// Stand-in for the COM library HPrintPackingInterfaceLib (class HPrintPackage), which the older
// uploader (008, WebAPIClient.Announce) uses to open a package, name it, stamp its jobs' author
// and build its announce package. Works on the package format of PackageFile.cs.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using PackingLib;

namespace HPrintPackingInterfaceLib
{
    public interface HPrintPackage
    {
        void Init(string workingFolder);
        void Open(string package, out short packageHandle);
        void GetName(short packageHandle, out string name);
        void EnumJobsInPackage(short packageHandle, out short jobCount);
        void GetJobName(short packageHandle, short jobIndex, out string name);
        void SetJobAuthorName(short packageHandle, short jobIndex, string author);
        void Commit(short packageHandle);
        void CreateAnnouncePackage(short packageHandle, string announcePackage);
        void Close(short packageHandle);
        void Shutdown();
    }

    public class HPrintPackageClass : HPrintPackage
    {
        private string m_workingFolder;
        // Open packages by handle: the package file and its manifest, changed until Commit.
        private readonly Dictionary<short, KeyValuePair<string, XDocument>> m_packages = new Dictionary<short, KeyValuePair<string, XDocument>>();
        private short m_lastHandle;

        public void Init(string workingFolder)
        {
            m_workingFolder = workingFolder;
        }

        public void Open(string package, out short packageHandle)
        {
            if (m_workingFolder == null)
            {
                throw new COMException("The packing library is not initialized", PackageFile.E_UNEXPECTED);
            }
            XDocument manifest = PackageFile.ReadManifest(package);
            packageHandle = ++m_lastHandle;
            m_packages.Add(packageHandle, new KeyValuePair<string, XDocument>(package, manifest));
        }

        public void GetName(short packageHandle, out string name)
        {
            name = (string)Manifest(packageHandle).Root.Attribute("name") ?? "";
        }

        public void EnumJobsInPackage(short packageHandle, out short jobCount)
        {
            jobCount = (short)new List<XElement>(Manifest(packageHandle).Root.Elements("job")).Count;
        }

        /// <summary>
        /// Jobs are numbered from 1, as the package lists them.
        /// </summary>
        public void GetJobName(short packageHandle, short jobIndex, out string name)
        {
            name = (string)Job(packageHandle, jobIndex).Attribute("name") ?? "";
        }

        public void SetJobAuthorName(short packageHandle, short jobIndex, string author)
        {
            Job(packageHandle, jobIndex).SetAttributeValue("author", author);
        }

        public void Commit(short packageHandle)
        {
            PackageFile.WriteManifest(m_packages[Check(packageHandle)].Key, Manifest(packageHandle));
        }

        public void CreateAnnouncePackage(short packageHandle, string announcePackage)
        {
            PackageFile.WriteAnnounce(m_packages[Check(packageHandle)].Key, announcePackage);
        }

        public void Close(short packageHandle)
        {
            m_packages.Remove(Check(packageHandle));
        }

        public void Shutdown()
        {
            m_packages.Clear();
            m_workingFolder = null;
        }

        private short Check(short packageHandle)
        {
            if (!m_packages.ContainsKey(packageHandle))
            {
                throw new COMException("No open package has handle " + packageHandle, PackageFile.E_FAIL);
            }
            return packageHandle;
        }

        private XDocument Manifest(short packageHandle)
        {
            return m_packages[Check(packageHandle)].Value;
        }

        private XElement Job(short packageHandle, short jobIndex)
        {
            List<XElement> jobs = new List<XElement>(Manifest(packageHandle).Root.Elements("job"));
            if (jobIndex < 1 || jobIndex > jobs.Count)
            {
                throw new COMException("The package has no job " + jobIndex, PackageFile.E_FAIL);
            }
            return jobs[jobIndex - 1];
        }
    }
}
