// Stand-in for WPF's System.Windows.Application under Mono, which has no WPF: the view models of
// 018 ask for the current application to reach its dispatcher, and there is none, as in any
// program that is not a WPF application; they then work on the calling thread.
namespace System.Windows
{
    public class Application
    {
        public static Application Current
        {
            get { return null; }
        }

        public System.Windows.Threading.Dispatcher Dispatcher
        {
            get { return null; }
        }
    }
}

namespace System.Windows
{
    /// <summary>
    /// Where a WPF library keeps its themes; TorleTec names it, and Mono reads the names of an
    /// assembly's attributes when it loads the assembly.
    /// </summary>
    public enum ResourceDictionaryLocation
    {
        None,
        SourceAssembly,
        ExternalAssembly
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation)
        {
        }
    }
}
