// Stand-in for AutoCAD's application, document and command-line API (Autodesk.AutoCAD.ApplicationServices,
// Autodesk.AutoCAD.EditorInput): only the members the plug-in calls. Input and output go through the
// host program (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        /// <summary>
        /// Holds only these two variables, with fixed values. AutoCAD keeps hundreds and reports
        /// their current settings. Any other name throws here.
        /// </summary>
        static readonly Dictionary<string, object> s_systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "PSTYLEMODE", 1 },
            { "WSCURRENT", "Drafting & Annotation" },
        };
        internal static readonly List<ContextMenuExtension> ContextMenus = new List<ContextMenuExtension>();

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        /// <summary>R19, the release line whose DWG To PDF device the plug-in looks for from R18 on.</summary>
        public static Version Version { get; } = new Version(19, 0);

        /// <summary>The COM application object; it holds the menu bar.</summary>
        public static object AcadApplication { get; } = new Interop.AcadApplication();

        public static object GetSystemVariable(string name)
        {
            object value;
            if (!s_systemVariables.TryGetValue(name, out value))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "no system variable " + name);
            return value;
        }

        public static DialogResult ShowModalDialog(Form formToShow)
        {
            // Shows the form with no owner window, whereas AutoCAD parents its modal dialogs to
            // its own main window.
            return formToShow.ShowDialog();
        }

        public static void AddDefaultContextMenuExtension(ContextMenuExtension extension)
        {
            ContextMenus.Add(extension);
        }

        public static void RemoveDefaultContextMenuExtension(ContextMenuExtension extension)
        {
            ContextMenus.Remove(extension);
        }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentCollection : IEnumerable
    {
        readonly List<Document> m_documents = new List<Document>();

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        public Document MdiActiveDocument { get; private set; }

        public IEnumerator GetEnumerator() { return m_documents.GetEnumerator(); }

        /// <summary>Opens a drawing and makes it the active one.</summary>
        internal Document Open(string fileName)
        {
            Document doc = new Document(fileName);
            m_documents.Add(doc);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            MdiActiveDocument = doc;
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(doc));
            return doc;
        }
    }

    public class Document
    {
        internal Document(string fileName)
        {
            Name = fileName;
            Database = new Database(fileName);
            Editor = new Editor();
        }

        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager { get { return Database.TransactionManager; } }

        /// <summary>Queues text to run as typed input once the current command has ended.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // The activate, wrapUpInactiveDoc and echoCommand flags are ignored here and the text
            // is always queued, whereas AutoCAD honours all three.
            AutoCADHost.Program.Send(command);
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus { None, OK, Cancel, Error }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
    }

    public class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
    }

    public class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
        public bool AllowArbitraryInput { get; set; }
        public bool AllowNegative { get; set; }
        public int LowerLimit { get; set; } = int.MinValue;
        public int UpperLimit { get; set; } = int.MaxValue;
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult) { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus status, int value) : base(status, null) { Value = value; }
        public int Value { get; }
    }

    /// <summary>The command line of a document.</summary>
    public class Editor
    {
        internal Editor() { }

        public void WriteMessage(string message, params object[] parameter)
        {
            Console.Write(parameter.Length == 0 ? message : string.Format(message, parameter));
        }

        /// <summary>Reads the next input item: a word, or a quoted text that may hold spaces.</summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            Console.Write(options.Message);
            string input = AutoCADHost.Program.Read();
            return input == null ? new PromptResult(PromptStatus.Cancel, "") : new PromptResult(PromptStatus.OK, input);
        }

        /// <summary>Asks again until the input is a whole number within the limits.</summary>
        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            while (true)
            {
                Console.Write(options.Message);
                string input = AutoCADHost.Program.Read();
                int value;
                if (input == null)
                    return new PromptIntegerResult(PromptStatus.Cancel, 0);
                // AllowArbitraryInput is ignored here, so text that is not a number is refused and
                // asked for again; AutoCAD would return that text as the string result.
                if (int.TryParse(input, out value) && value >= options.LowerLimit && value <= options.UpperLimit
                    && (options.AllowNegative || value >= 0))
                    return new PromptIntegerResult(PromptStatus.OK, value);
                Console.Write("\nRequires an integer between {0} and {1}.", options.LowerLimit, options.UpperLimit);
            }
        }
    }
}
