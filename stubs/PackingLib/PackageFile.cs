// Stand-in for the COM packing libraries: the package format that every packing interface of
// this folder reads and writes.
//
// A package (.pkg) is a zip archive whose entry "package.xml" lists it:
//   <package name="friendly name">
//     <job name="job name" author="" file="entry of the job's data" />
//   </package>
// An announce package is a zip archive holding only that package.xml, where the package and
// each job carry their size in bytes (attribute "size"): what the server is told before the
// package itself is uploaded.
using System;
using System.IO;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace PackingLib
{
    internal static class PackageFile
    {
        public const string ManifestEntry = "package.xml";

        // HRESULTs given back to the COM callers.
        public const int E_FAIL = unchecked((int)0x80004005);
        public const int E_UNEXPECTED = unchecked((int)0x8000FFFF);

        /// <summary>
        /// Reads the manifest of a package; a missing file, a file that is no zip archive or one
        /// without a valid package.xml gives a COMException, as the COM library fails.
        /// </summary>
        public static XDocument ReadManifest(string package)
        {
            return Read(package, false);
        }

        /// <summary>
        /// Writes the announce package of a package: its manifest with the sizes filled in.
        /// </summary>
        public static void WriteAnnounce(string package, string announcePackage)
        {
            XDocument manifest = Read(package, true);
            manifest.Root.SetAttributeValue("size", new FileInfo(package).Length);

            using (var zip = new ZipArchive(new FileStream(announcePackage, FileMode.Create), ZipArchiveMode.Create))
            using (Stream entry = zip.CreateEntry(ManifestEntry).Open())
            {
                manifest.Save(entry);
            }
        }

        /// <summary>
        /// Writes a changed manifest back into its package.
        /// </summary>
        public static void WriteManifest(string package, XDocument manifest)
        {
            try
            {
                using (var zip = new ZipArchive(new FileStream(package, FileMode.Open, FileAccess.ReadWrite), ZipArchiveMode.Update))
                {
                    zip.GetEntry(ManifestEntry).Delete();
                    using (Stream entry = zip.CreateEntry(ManifestEntry).Open())
                    {
                        manifest.Save(entry);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new COMException(e.Message, e.HResult);
            }
        }

        private static XDocument Read(string package, bool withSizes)
        {
            try
            {
                using (var zip = new ZipArchive(new FileStream(package, FileMode.Open, FileAccess.Read), ZipArchiveMode.Read))
                {
                    ZipArchiveEntry manifestEntry = zip.GetEntry(ManifestEntry);
                    if (manifestEntry == null)
                    {
                        throw new COMException(package + " has no " + ManifestEntry, E_FAIL);
                    }
                    XDocument manifest;
                    using (Stream stream = manifestEntry.Open())
                    {
                        manifest = XDocument.Load(stream);
                    }
                    if (manifest.Root.Name != "package")
                    {
                        throw new COMException(package + " is not a package", E_FAIL);
                    }
                    if (withSizes)
                    {
                        foreach (XElement job in manifest.Root.Elements("job"))
                        {
                            ZipArchiveEntry data = zip.GetEntry((string)job.Attribute("file") ?? "");
                            job.SetAttributeValue("size", data != null ? data.Length : 0);
                        }
                    }
                    return manifest;
                }
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is XmlException || e is UnauthorizedAccessException)
            {
                throw new COMException(e.Message, e.HResult);
            }
        }
    }
}
