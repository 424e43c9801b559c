/*
 * Checks the document factories that choose a preview by a file's first bytes, and AsyncHelper's
 * begin/end pattern. The factories' sources are compiled at run time, once, together with the
 * Documents text, whose classes record what was opened instead of building documents. Open writes
 * the bytes to a temp file, calls the compiled Opened.Open through reflection, and returns either
 * that record or the name of the exception thrown; Bytes and EmfHeader build the inputs.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using IXVEVO.Threading;
using Microsoft.CSharp;
using Xunit;

public class Part010Tests
{
    // Mono has no PresentationCore, so it cannot load the document factories of CaltaDor: their
    // OpenDocumentCore returns a WPF IDocumentPaginatorSource. Their own sources are compiled here
    // with the documents they open (WPF FixedDocuments) replaced by records of what was opened.
    const string Documents = @"
namespace System.Windows.Documents { public interface IDocumentPaginatorSource { } }
namespace System.Windows.Controls { class None { } }
namespace IXVEVO.Windows.Controls { class None { } }
namespace IXVEVO.Windows.Documents
{
    using System.IO;
    using System.Windows;
    public class Opened : System.Windows.Documents.IDocumentPaginatorSource
    {
        public static string Open(string path, int page)
        {
            using (var stream = File.OpenRead(path))
                return ((Opened)DocumentFactory.OpenDocument(stream, (ushort)page, new Size(100, 50), null, Rect.Empty)).What;
        }
        public string What;
        // A bitmap is read from the stream given, which must be back at its start.
        protected Opened(string kind, string path, int page, Stream stream) { What = kind + ' ' + Path.GetFileName(path) + ' ' + page + (stream != null ? ""@"" + stream.Position : """"); }
    }
    class BitmapDocument : Opened { public BitmapDocument(Stream s, int page, Size size, Stream preview, Rect crop) : base(""Bitmap"", ((FileStream)s).Name, page, s) { } }
    class EMFDocument : Opened { public EMFDocument(string path, int page, Size size, Stream preview, Rect crop) : base(""EMF"", path, page, null) { } }
    class HPGL2Document : Opened { public HPGL2Document(string path, int page, Size size, Stream thumb, Rect crop) : base(""HPGL2"", path, page, null) { } }
}";

    /// <summary>
    /// Compiled lazily, once per process, from the factory sources four folders above the test
    /// assembly plus the Documents text written to a temp file; any compile error fails with the
    /// errors as message.
    /// </summary>
    static readonly Lazy<MethodInfo> OpenMethod = new Lazy<MethodInfo>(() =>
    {
        string root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Part010Tests).Assembly.Location), "../../../.."));
        string shim = Path.Combine(Path.GetTempPath(), "Part010Documents.cs");
        File.WriteAllText(shim, Documents);
        var files = new[] { "DocumentFactory", "JPEGDocumentFactory", "PNGDocumentFactory", "TIFFDocumentFactory", "EMFDocumentFactory", "HPGL2DocumentFactory" }
            .Select(n => Path.Combine(root, "010_IXVEVOWindows/src/Documents", n + ".cs")).Concat(new[] { shim }).ToArray();
        var result = new CSharpCodeProvider().CompileAssemblyFromFile(
            new CompilerParameters(new[] { "System.dll", "System.Core.dll", "WindowsBase.dll" }) { GenerateInMemory = true }, files);
        Assert.False(result.Errors.HasErrors, string.Join("\n", result.Errors.Cast<CompilerError>()));
        return result.CompiledAssembly.GetType("IXVEVO.Windows.Documents.Opened").GetMethod("Open");
    });

    static string Open(string name, byte[] bytes, int page = 0)
    {
        string path = Path.Combine(Path.GetTempPath(), name);
        File.WriteAllBytes(path, bytes);
        // Reflection wraps what the factory throws; unwrapping it turns a refused format into the
        // string "NotSupportedException".
        try { return (string)OpenMethod.Value.Invoke(null, new object[] { path, page }); }
        catch (TargetInvocationException e) { return e.InnerException.GetType().Name; }
    }

    static byte[] Bytes(params object[] parts)
    {
        var data = new MemoryStream();
        foreach (object part in parts)
        {
            // A byte array is copied as is, a uint as its four bytes in the machine's order,
            // anything else is cast to string and written as ASCII; any other type throws
            // InvalidCastException.
            byte[] b = part as byte[] ?? (part is uint ? BitConverter.GetBytes((uint)part) : Encoding.ASCII.GetBytes((string)part));
            data.Write(b, 0, b.Length);
        }
        return data.ToArray();
    }

    static byte[] EmfHeader(uint size, uint signature)
    {
        // Record type 1, the declared size, 32 zero bytes, the signature at offset 40 (4 + 4 +
        // 32), a fixed word and 48 more zero bytes: 96 bytes in all, whatever size says.
        return Bytes(1u, size, new byte[32], signature, 0x00010000u, new byte[48]);
    }

    [Fact]
    public void OpenDocument_OpensEachFormatWithTheFactoryThatIdentifiesItsFirstBytes()
    {
        // A record is kind, file name and page; bitmaps add @ and the stream position, so @0 shows
        // the stream was back at its start. The page passed, here 2, is kept.
        Assert.Equal("Bitmap a.jpg 2@0", Open("a.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 0x10, (byte)'J' }, 2));
        Assert.Equal("Bitmap b.jpg 0@0", Open("b.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xE1, 0, 0x10, (byte)'E' }));
        Assert.Equal("Bitmap c.png 0@0", Open("c.png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0 }));
        Assert.Equal("Bitmap d.tif 0@0", Open("d.tif", Bytes("II", new byte[] { 42, 0, 8, 0 })));
        Assert.Equal("Bitmap e.tif 0@0", Open("e.tif", Bytes("MM", new byte[] { 0, 42, 0, 8 })));
        // A header declaring size 108 opens; the same header declaring 80 is refused below.
        Assert.Equal("EMF f.emf 1", Open("f.emf", EmfHeader(108, 0x464D4520), 1));
        Assert.Equal("EMF g.wmf 0", Open("g.wmf", Bytes(0x9AC6CDD7u, new byte[18])));
        Assert.Equal("HPGL2 h.plt 0", Open("h.plt", Bytes("IN;SP1;PU0,0;PD100,100;")));
        // A JPEG whose next marker is not APP0/APP1, an EMF header too short or not signed " EMF",
        // and text that is not plot commands are not previewed.
        Assert.Equal("NotSupportedException", Open("i.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xDB, 0, 0x43 }));
        Assert.Equal("NotSupportedException", Open("j.emf", EmfHeader(80, 0x464D4520)));
        Assert.Equal("NotSupportedException", Open("k.emf", EmfHeader(108, 0x12345678)));
        Assert.Equal("NotSupportedException", Open("l.pdf", Bytes("%PDF-1.4\n")));
        Assert.Equal("NotSupportedException", Open("m.txt", Bytes("Hello")));
    }

    [Fact]
    public void Hpgl2_IsFoundBehindPclPjlAndOceWrappersThatNameItsLanguage()
    {
        const string Esc = "\x1B";
        // Each wrapper names HPGL2 or leads to it through its own framing; the record shows the
        // HPGL2 factory received the file.
        Assert.Equal("HPGL2 a.prn 0", Open("a.prn", Bytes(Esc, "%-12345X@PJL JOB\r\n@PJL ENTER LANGUAGE = HPGL2\r\n", Esc, "E", "IN;")));
        Assert.Equal("HPGL2 b.prn 0", Open("b.prn", Bytes("@PJL SET COPIES=1\n@PJL ENTER LANGUAGE=HPGL2\nIN;")));
        Assert.Equal("HPGL2 c.prn 0", Open("c.prn", Bytes(Esc, "E", Esc, "*b3W", "xyz", Esc, "%1BIN;")));
        Assert.Equal("HPGL2 d.prn 0", Open("d.prn", Bytes("\r\n\0BEGMF \"job\";\nENDMF;\nBP;IN;")));
        Assert.Equal("HPGL2 e.prn 0", Open("e.prn", Bytes("*OceJobBegin\n", new byte[] { 0xFF, 0xFE },
            Encoding.Unicode.GetBytes("Emulation HPGL2\n"), "*OceJobData\n", "IN;")));
        // The language that the wrapper names wins over what follows it.
        Assert.Equal("NotSupportedException", Open("f.prn", Bytes("@PJL ENTER LANGUAGE=PCL\nIN;")));
        Assert.Equal("NotSupportedException", Open("g.prn", Bytes(Esc, "%0A", "IN;")));
        Assert.Equal("NotSupportedException", Open("h.prn", Bytes("@PJL JOB\nPS;")));
        Assert.Equal("NotSupportedException", Open("i.prn", Bytes("BEGMF \"job\";")));
        // An escape that starts no sequence ends the search.
        var loneEscape = System.Threading.Tasks.Task.Run(() => Open("j.prn", Bytes(Esc, "\x01", "IN;")));
        Assert.True(loneEscape.Wait(10000));
        Assert.Equal("NotSupportedException", loneEscape.Result);
    }

    [Fact]
    public void AsyncHelper_HandsTheWorkersResultToTheCallbackAndToEndInvoke()
    {
        object fromCallback = null;
        var done = new ManualResetEvent(false);
        // BeginInvoke takes the delegate, the callback, the state and then the delegate's
        // arguments; "page" + 3 gives "page3".
        IAsyncResult async = AsyncHelper.BeginInvoke(new Func<string, short, string>((s, n) => s + n), r =>
        {
            // The callback and the test both call EndInvoke on the same result, and both get the
            // value.
            fromCallback = AsyncHelper.EndInvoke(r);
            done.Set();
        }, "state", "page", (short)3);
        Assert.Equal("page3", AsyncHelper.EndInvoke(async));
        Assert.True(done.WaitOne(5000));
        Assert.Equal("page3", fromCallback);
        Assert.Equal("state", async.AsyncState);
        Assert.False(async.CompletedSynchronously);

        // The worker's exception is handed to EndInvoke.
        IAsyncResult failed = AsyncHelper.BeginInvoke(new Func<string>(() => { throw new IOException("unreadable"); }), null, null);
        // The exception reaches EndInvoke wrapped in TargetInvocationException with the
        // IOException inside.
        Assert.IsType<IOException>(Assert.Throws<TargetInvocationException>(() => AsyncHelper.EndInvoke(failed)).InnerException);
    }
}
