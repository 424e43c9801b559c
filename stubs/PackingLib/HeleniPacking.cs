// Stand-in for the COM library HeleniPackingInterface32Lib (class HeleniPacking), which the
// newer uploader core (007, ObvaTo.Announce) uses to name a package and build its announce
// package. Works on the package format of PackageFile.cs.
using System.Runtime.InteropServices;
using PackingLib;

namespace HeleniPackingInterface32Lib
{
    public interface HeleniPacking
    {
        void Init(string workingFolder);
        void FastGetName(string package, out string name);
        void FastCreateAnnouncePackage(string package, string announcePackage);
        void Shutdown();
    }

    [Guid("4E65D48A-DC43-438D-B126-07E50100C3B9")]
    public class HeleniPackingClass : HeleniPacking
    {
        private string m_workingFolder;

        public void Init(string workingFolder)
        {
            m_workingFolder = workingFolder;
        }

        /// <summary>
        /// The package's own name; empty when it has none.
        /// </summary>
        public void FastGetName(string package, out string name)
        {
            CheckInitialized();
            name = (string)PackageFile.ReadManifest(package).Root.Attribute("name") ?? "";
        }

        public void FastCreateAnnouncePackage(string package, string announcePackage)
        {
            CheckInitialized();
            PackageFile.WriteAnnounce(package, announcePackage);
        }

        public void Shutdown()
        {
            m_workingFolder = null;
        }

        private void CheckInitialized()
        {
            if (m_workingFolder == null)
            {
                throw new COMException("The packing library is not initialized", PackageFile.E_UNEXPECTED);
            }
        }
    }
}
