// Stand-in for the native imaging engine's job queue (HPIP::IAppData, HPIP::IJob): it analyses
// ("renders") a job file - its type, its pages and their sizes, with blank placeholder
// thumbnails - and "prints" a rendered job by writing it and a ticket into the spool folder
// %APPDATA%\ImagingEngine\spool\<printer>\, one task at a time on its own thread, reporting
// through the callbacks it was given.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace HPIP
{
    public unsafe delegate void JobProgressCallback(IJob* pJob, uint curProgress, uint curRange, uint queueSize);
    public unsafe delegate void JobCallback(IJob* pJob);
    public unsafe delegate void JobResultCallback(IJob* pJob, bool wasSuccessful);
    public delegate void QueueCallback();

    /// <summary>The callbacks a job queue reports to.</summary>
    public unsafe struct MyRenderCallbacks
    {
        int m_id;

        public static MyRenderCallbacks* Create(JobProgressCallback startRender, JobProgressCallback progress, JobCallback endRender,
            JobProgressCallback startPrint, JobResultCallback endPrint, JobResultCallback jobError, QueueCallback queueDepleted)
        {
            return Engine.New<MyRenderCallbacks>(new Delegate[] { startRender, progress, endRender, startPrint, endPrint, jobError, queueDepleted });
        }

        public static void Delete(MyRenderCallbacks* callbacks)
        {
            Engine.Delete(callbacks);
        }

        internal T Get<T>(int index) where T : class
        {
            Delegate[] callbacks = (Delegate[])Engine.Get(m_id);
            return callbacks == null ? null : callbacks[index] as T;
        }
    }

    /// <summary>A page of a rendered job; sizes and margins in mm.</summary>
    public class PageInfo
    {
        public double width, height;
        public double left, top, right, bottom;
        public bool clipContentsByMargins;
        public string thumbPath, prevPath;
        public int dpiX, dpiY;
    }

    /// <summary>What a print request asks of one page.</summary>
    public class PageTicket
    {
        public uint index;
        public int copies, quality, colorMode, rotation, roll;
        public string medium;
        public double width, height;        // the size wanted, mm; 0 prints at the page's own
        public double[] crop;                 // top, left, bottom, right; all 0 is no crop
    }

    public unsafe struct IJob
    {
        int m_id;

        internal class Data
        {
            public readonly Dictionary<string, object> values = new Dictionary<string, object>();
            public readonly List<PageInfo> pages = new List<PageInfo>();
        }

        Data Self { get { return (Data)Engine.Get(m_id); } }

        object Value(string key)
        {
            object value;
            return Self.values.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>A value of the job; a value the job file does not set reads as "", 0 or false.</summary>
        public string getString(string key) { return (string)Value(key) ?? ""; }
        public int getInt(string key) { return (int)(Value(key) ?? 0); }
        public bool getBool(string key) { return (bool)(Value(key) ?? false); }
        public float getFloat(string key) { return Convert.ToSingle(Value(key) ?? 0f); }

        public int getPageCount() { return Self.pages.Count; }
        public PageInfo getPage(uint index) { return Self.pages[(int)index]; }
    }

    public unsafe struct IAppData
    {
        int m_id;

        internal class Queue
        {
            public MyRenderCallbacks* callbacks;
            public readonly List<Action> tasks = new List<Action>();
            public Thread worker;
        }

        Queue Self { get { return (Queue)Engine.Get(m_id); } }

        internal static IAppData* Create(MyRenderCallbacks* callbacks)
        {
            return Engine.New<IAppData>(new Queue { callbacks = callbacks });
        }

        public bool sendRenderJob(string fileName, int id)
        {
            Queue queue = Self;
            Add(queue, () => Render(queue, fileName, id));
            return true;
        }

        public bool sendPrintJob(IJob* pJob, string printerName, bool collate, List<PageTicket> pages, CPaperOptions* paperOptions, int roll, bool passthrough)
        {
            Queue queue = Self;
            string paper = paperOptions == null ? "" : paperOptions->describe();
            Add(queue, () => Print(queue, pJob, printerName, collate, pages, paper, roll, passthrough));
            return true;
        }

        /// <summary>Drops the tasks not yet started; the running one ends as it would.</summary>
        public void cancelPendingTasks()
        {
            lock (Self.tasks) { Self.tasks.Clear(); }
        }

        static void Add(Queue queue, Action task)
        {
            lock (queue.tasks)
            {
                queue.tasks.Add(task);
                if (queue.worker != null)
                    return;
                queue.worker = new Thread(() => Run(queue)) { IsBackground = true, Name = "ImagingEngine" };
                queue.worker.Start();
            }
        }

        static void Run(Queue queue)
        {
            while (true)
            {
                Action task;
                lock (queue.tasks)
                {
                    if (queue.tasks.Count == 0)
                    {
                        queue.worker = null;
                        break;
                    }
                    task = queue.tasks[0];
                    queue.tasks.RemoveAt(0);
                }
                task();
            }
            QueueCallback depleted = queue.callbacks->Get<QueueCallback>(6);
            if (depleted != null)
                depleted();
        }

        static uint Pending(Queue queue)
        {
            lock (queue.tasks) { return (uint)queue.tasks.Count; }
        }

        static void Render(Queue queue, string fileName, int id)
        {
            IJob.Data job = new IJob.Data();
            IJob* pJob = Engine.New<IJob>(job);
            string tempDir = Path.Combine(Engine.Folder, "jobs", id.ToString());
            job.values["id"] = id;
            job.values["title"] = Path.GetFileName(fileName);
            job.values["fullPath"] = fileName;
            job.values["tempDir"] = tempDir;
            job.values["copies"] = 1;
            job.values["copyPermission"] = true;
            job.values["scale"] = 100;
            job.values["resolution"] = 600;
            queue.callbacks->Get<JobProgressCallback>(0)?.Invoke(pJob, 0, 1, Pending(queue));
            try
            {
                byte[] bytes = File.ReadAllBytes(fileName);
                job.values["type"] = Analyse(fileName, bytes, job);
                Directory.CreateDirectory(tempDir);
                for (int i = 0; i < job.pages.Count; i++)
                {
                    PageInfo page = job.pages[i];
                    page.thumbPath = Placeholder(Path.Combine(tempDir, "page" + (i + 1) + "_thumb.png"), 64);
                    page.prevPath = Placeholder(Path.Combine(tempDir, "page" + (i + 1) + "_prev.png"), 256);
                    queue.callbacks->Get<JobProgressCallback>(1)?.Invoke(pJob, (uint)(i + 1), (uint)job.pages.Count, Pending(queue));
                }
                job.values["thumbnailPath"] = job.pages.Count > 0 ? job.pages[0].thumbPath : "";
                if (job.pages.Count > 0)
                {
                    job.values["paperWidth"] = (float)job.pages[0].width;
                    job.values["paperLength"] = (float)job.pages[0].height;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                queue.callbacks->Get<JobResultCallback>(5)?.Invoke(pJob, false);
                return;
            }
            queue.callbacks->Get<JobCallback>(2)?.Invoke(pJob);
        }

        /// <summary>
        /// The job type (the wrapper's JobType numbering) from the file's first bytes, and its
        /// pages: a PDF's pages with their own MediaBox, or the one they inherit, as their size, a
        /// TIFF's frames or a JPEG with their size from pixels and dpi, one page of unknown size for
        /// HP-GL/2 (also behind UEL and PJL).
        /// </summary>
        static int Analyse(string fileName, byte[] bytes, IJob.Data job)
        {
            string head = Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 16));
            if (head.StartsWith("%PDF"))
            {
                string text = Encoding.GetEncoding("ISO-8859-1").GetString(bytes);
                foreach (Match m in Regex.Matches(text, @"/Type\s*/Page(?![a-zA-Z])"))
                {
                    Match box = MediaBox(text, m.Index, 0);
                    double w = box.Success ? (Parse(box.Groups[3].Value) - Parse(box.Groups[1].Value)) * 25.4 / 72 : 0;
                    double h = box.Success ? (Parse(box.Groups[4].Value) - Parse(box.Groups[2].Value)) * 25.4 / 72 : 0;
                    job.pages.Add(new PageInfo { width = w, height = h, dpiX = 72, dpiY = 72 });
                }
                return 3;
            }
            if (head.StartsWith("II*") || head.StartsWith("MM\0*") || (bytes.Length > 1 && bytes[0] == 0xFF && bytes[1] == 0xD8))
            {
                using (Image image = Image.FromFile(fileName))
                {
                    int frames = head.StartsWith("II*") || head.StartsWith("MM") ? image.GetFrameCount(FrameDimension.Page) : 1;
                    for (int i = 0; i < frames; i++)
                    {
                        image.SelectActiveFrame(FrameDimension.Page, i);
                        job.pages.Add(new PageInfo
                        {
                            width = image.Width * 25.4 / image.HorizontalResolution, height = image.Height * 25.4 / image.VerticalResolution,
                            dpiX = (int)image.HorizontalResolution, dpiY = (int)image.VerticalResolution
                        });
                    }
                    job.values["resolution"] = (int)image.HorizontalResolution;
                }
                return bytes[0] == 0xFF ? 7 : 6;
            }
            // HP-GL/2 as plotter drivers wrap it: UEL, then PJL that enters the language.
            bool pjlHpgl = head.StartsWith("\x1b%-12345X") && Regex.IsMatch(Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 4096)), @"@PJL\s+ENTER\s+LANGUAGE\s*=\s*HPGL2", RegexOptions.IgnoreCase);
            if (head.TrimStart().StartsWith("IN") || head.StartsWith("\x1b%-1B") || head.StartsWith("\x1b" + "E") || pjlHpgl)
            {
                job.pages.Add(new PageInfo { dpiX = 600, dpiY = 600 });
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The MediaBox of the PDF object around the position, else the one its /Parent (the
        /// pages above it) gives, else the file's first.
        /// </summary>
        static Match MediaBox(string text, int position, int depth)
        {
            const string Box = @"/MediaBox\s*\[\s*([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s+([-\d.]+)\s*\]";
            int start = text.LastIndexOf(" obj", position, StringComparison.Ordinal);
            int end = text.IndexOf("endobj", position, StringComparison.Ordinal);
            string obj = start < 0 || end < 0 ? "" : text.Substring(start, end - start);
            Match box = Regex.Match(obj, Box);
            if (box.Success)
                return box;
            Match parent = Regex.Match(obj, @"/Parent\s+(\d+)\s+0\s+R");
            Match parentObj = parent.Success ? Regex.Match(text, @"(?<!\d)" + parent.Groups[1].Value + @"\s+0\s+obj") : null;
            if (parentObj != null && parentObj.Success && depth < 32)
                return MediaBox(text, parentObj.Index + parentObj.Length, depth + 1);
            return Regex.Match(text, Box);
        }

        static double Parse(string value)
        {
            return double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        static string Placeholder(string path, int size)
        {
            using (Bitmap bitmap = new Bitmap(size, size))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Writes the job file and a ticket (one line a page) into the printer's spool folder;
        /// a printer the engine does not know is a printing error.
        /// </summary>
        static void Print(Queue queue, IJob* pJob, string printerName, bool collate, List<PageTicket> pages, string paper, int roll, bool passthrough)
        {
            uint count = (uint)pages.Count;
            queue.callbacks->Get<JobProgressCallback>(3)?.Invoke(pJob, 0, count, Pending(queue));
            bool known;
            lock (Engine.Lock) { known = Engine.Printer(printerName) != null; }
            if (!known)
            {
                queue.callbacks->Get<JobResultCallback>(5)?.Invoke(pJob, true);
                queue.callbacks->Get<JobResultCallback>(4)?.Invoke(pJob, false);
                return;
            }
            string folder = Path.Combine(Engine.Folder, "spool", printerName);
            Directory.CreateDirectory(folder);
            string name = pJob->getInt("id") + "_" + pJob->getString("title");
            StringBuilder ticket = new StringBuilder();
            ticket.AppendLine("printer=" + printerName + " collate=" + collate + " roll=" + roll + " passthrough=" + passthrough + " paper=" + paper);
            for (int i = 0; i < pages.Count; i++)
            {
                PageTicket p = pages[i];
                ticket.AppendLine("page=" + (p.index + 1) + " copies=" + p.copies + " quality=" + p.quality + " color=" + p.colorMode
                    + " rotation=" + p.rotation + " roll=" + p.roll + " medium=" + p.medium
                    + string.Format(System.Globalization.CultureInfo.InvariantCulture, " size={0:0.#}x{1:0.#} crop={2:0.#},{3:0.#},{4:0.#},{5:0.#}",
                                    p.width, p.height, p.crop[0], p.crop[1], p.crop[2], p.crop[3]));
                queue.callbacks->Get<JobProgressCallback>(1)?.Invoke(pJob, (uint)(i + 1), count, Pending(queue));
            }
            File.Copy(pJob->getString("fullPath"), Path.Combine(folder, name), true);
            File.WriteAllText(Path.Combine(folder, name + ".ticket"), ticket.ToString());
            queue.callbacks->Get<JobResultCallback>(4)?.Invoke(pJob, true);
        }
    }
}
