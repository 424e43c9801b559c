// Stand-in for the native engine library's entry points that the wrapper calls
// (HPIPEngineLibW_CSharp_Wrapper) and for its native paper options (CPaperOptions).
using System;
using HPIP;

public static unsafe class HPIPEngineLibW_CSharp_Wrapper
{
    /// <summary>Starts the engine: it reads engine.xml anew; false when it can't be read.</summary>
    public static bool HPIPEngineLibW_initWithLog()
    {
        Engine.Reset();
        try
        {
            return Engine.Root != null;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void HPIPEngineLibW_close()
    {
        Engine.Reset();
    }

    public static HPIP.IPrinterMgr* PrinterMgr_init()
    {
        return Engine.New<HPIP.IPrinterMgr>(null);
    }

    public static IAppData* AppData_init(MyRenderCallbacks* callbacks)
    {
        return IAppData.Create(callbacks);
    }

    public static void AppData_close(IAppData* appData)
    {
        Engine.Delete(appData);
    }

    public static CPaperOptions* CPaperOptions_new(string source, bool portrait, string paperType, string paperTypeRasterLib, string size)
    {
        return Engine.New<CPaperOptions>(source + "/" + (portrait ? "portrait" : "landscape") + "/" + paperType + "/" + paperTypeRasterLib + "/" + size);
    }

    public static void CPaperOptions_close(CPaperOptions* paperOptions)
    {
        Engine.Forget(paperOptions);
    }

    public static void CPaperOptions_delete(CPaperOptions* paperOptions)
    {
        Engine.Free(paperOptions);
    }
}

public unsafe struct CPaperOptions
{
    int m_id;

    /// <summary>Source/orientation/paper type/raster-library paper type/size.</summary>
    public string describe()
    {
        return (string)Engine.Get(m_id) ?? "";
    }
}
