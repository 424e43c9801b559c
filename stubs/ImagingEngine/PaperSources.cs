// Stand-in for the native paper knowledge base: the paper sources of a printer model, and with
// the model "" the standard rolls, read from the <paper> elements of engine.xml.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using HPIP;

/// <summary>A paper source; lengths in its units.</summary>
public class PaperSourceInfo
{
    public string mediaSourceType, standardName, sizeName, paperType;
    public int mediaSourceNumber;
    public bool isWidthNotSupported;
    public double width, height;
    public int units;
}

public unsafe struct IPaperSourceRepository
{
    int m_id;

    public List<PaperSourceInfo> getPaperSources()
    {
        string model = (string)Engine.Get(m_id);
        lock (Engine.Lock)
        {
            return Engine.Root.Elements("paper").Where(p => Engine.Text(p, "model") == model).Select(p => new PaperSourceInfo
            {
                mediaSourceType = Engine.Text(p, "type"), standardName = Engine.Text(p, "standard"), sizeName = Engine.Text(p, "size"),
                paperType = Engine.Text(p, "paperType"), mediaSourceNumber = (int)Engine.Number(p, "number"),
                isWidthNotSupported = Engine.Flag(p, "widthNotSupported"),
                width = Engine.Number(p, "width"), height = Engine.Number(p, "height"), units = (int)Engine.Number(p, "units")
            }).ToList();
        }
    }
}

public static unsafe class NativeMethods
{
    public static IPaperSourceRepository* CreatePaperSourceRepository(string model)
    {
        return Engine.New<IPaperSourceRepository>(model ?? "");
    }

    public static void ReleasePaperSourceRepository(IPaperSourceRepository* repository)
    {
        Engine.Delete(repository);
    }
}
