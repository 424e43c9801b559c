using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SolvoDex.Model
{
    /// <summary>
    /// A command given to the program (a command line, a ticket or a package): Parse reads it into
    /// the files to add, Process acts on it.
    /// </summary>
    public class Command : CommandBase
    {
        protected readonly IUserAgent m_userAgent;

        public Command()
        {
        }

        public Command(IUserAgent userAgent)
        {
            m_userAgent = userAgent;
        }

        public bool WasParsedOk { get; protected set; }

        /// <summary>
        /// What the command asks for (Preview, Upload, AskForNewPrinter); null when it does not say.
        /// </summary>
        public string Action { get; protected set; }

        public virtual bool Parse()
        {
            return false;
        }

        public virtual bool Process()
        {
            return false;
        }
    }

    /// <summary>
    /// The ticket (.tmp) a plug-in writes for the program:
    /// &lt;argums&gt;&lt;files&gt;&lt;file&gt;PATH&lt;/file&gt;&lt;display&gt;NAME&lt;/display&gt;...&lt;/files&gt;
    /// &lt;print&gt;&lt;printer print="false"&gt;PRINTER&lt;/printer&gt;&lt;delete-after-printing/&gt;&lt;/print&gt;
    /// &lt;invoker&gt;&lt;APPLICATION/&gt;&lt;/invoker&gt;&lt;/argums&gt;. A display name follows its file.
    /// </summary>
    public class CommandXml : Command
    {
        private readonly string m_ticketFileName;

        public CommandXml(string ticketFileName)
        {
            m_ticketFileName = ticketFileName;
        }

        protected virtual string RootName
        {
            get { return "argums"; }
        }

        /// <summary>
        /// A ticket that cannot be read leaves WasParsedOk false.
        /// </summary>
        public override bool Parse()
        {
            WasParsedOk = false;
            try
            {
                XElement root = XDocument.Load(m_ticketFileName).Root;
                if (root.Name != RootName)
                {
                    return false;
                }
                Read(root);
                WasParsedOk = true;
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.WriteLine("Can't read the ticket " + m_ticketFileName + ": " + e.Message);
            }
            return WasParsedOk;
        }

        public override bool Process()
        {
            return WasParsedOk;
        }

        protected virtual void Read(XElement root)
        {
            XElement print = root.Element("print");
            bool deleteAfterPrinting = print != null && print.Element("delete-after-printing") != null;
            foreach (XElement file in root.Elements("files").Elements("file"))
            {
                XElement display = file.ElementsAfterSelf().FirstOrDefault();
                string displayName = display != null && display.Name == "display" ? display.Value : Path.GetFileName(file.Value);
                Add(new InputFile(file.Value, displayName, deleteAfterPrinting, InputFile.ScaleMode.AsSpecifiedByFile));
            }
            TargetPrinter = TargetPrinterName(root);
            XElement invoker = root.Elements("invoker").Elements().FirstOrDefault();
            InvokingApplication = invoker != null ? invoker.Name.LocalName : null;
        }

        private static string TargetPrinterName(XElement root)
        {
            XElement printer = root.Elements("print").Elements("printer").FirstOrDefault();
            return printer != null ? printer.Value : string.Empty;
        }

        /// <summary>
        /// The printer a ticket names; empty when it names none.
        /// </summary>
        public static string GetTargetPrinterName(string ticketFileName)
        {
            return TargetPrinterName(XDocument.Load(ticketFileName).Root);
        }
    }

    /// <summary>
    /// The newer ticket: the same content under a root &lt;Command action="..."&gt;, which says what
    /// to do with the files.
    /// </summary>
    public class CommandXmlV : CommandXml
    {
        public CommandXmlV(string ticketFileName)
            : base(ticketFileName)
        {
        }

        protected override string RootName
        {
            get { return "Command"; }
        }

        protected override void Read(XElement root)
        {
            base.Read(root);
            Action = (string)root.Attribute("action");
        }

        public new static string GetTargetPrinterName(string ticketFileName)
        {
            return CommandXml.GetTargetPrinterName(ticketFileName);
        }
    }

    /// <summary>
    /// One job of a package, once taken out of it.
    /// </summary>
    public class PackageJob
    {
        public PackageJob(string path, string jobFileName)
        {
            Path = path;
            JobFileName = jobFileName;
        }

        public string Path { get; private set; }

        /// <summary>
        /// The job's name in the package.
        /// </summary>
        public string JobFileName { get; private set; }
    }

    /// <summary>
    /// A print package (.pkg) opened for reading its jobs.
    /// </summary>
    public interface IPackage
    {
        void Open(string packageFileName);
        List<PackageJob> ReadJobs();
        void Shutdown();
    }

    /// <summary>
    /// Reads a package of the packing library's format (a zip archive listing its jobs in
    /// package.xml) and takes its jobs' files out to a folder of the temporary folder.
    /// </summary>
    public class FakeCPackage : IPackage
    {
        private ZipArchive m_package;
        private string m_packageFileName;

        public void Open(string packageFileName)
        {
            m_packageFileName = packageFileName;
            m_package = ZipFile.OpenRead(packageFileName);
        }

        public List<PackageJob> ReadJobs()
        {
            XElement manifest;
            using (Stream stream = m_package.GetEntry(PackageUtils.ManifestEntry).Open())
            {
                manifest = XDocument.Load(stream).Root;
            }
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(m_packageFileName));
            Directory.CreateDirectory(folder);
            var jobs = new List<PackageJob>();
            foreach (XElement job in manifest.Elements("job"))
            {
                string entry = (string)job.Attribute("file");
                string path = System.IO.Path.Combine(folder, System.IO.Path.GetFileName(entry));
                m_package.GetEntry(entry).ExtractToFile(path, true);
                jobs.Add(new PackageJob(path, (string)job.Attribute("name")));
            }
            return jobs;
        }

        public void Shutdown()
        {
            if (m_package != null)
            {
                m_package.Dispose();
                m_package = null;
            }
        }
    }
}
