/*
 * Exposes two configuration values to the views through one shared instance. Each get reads
 * ConfigMgr again, so nothing is cached here.
 */
using SolvoDex.Utils;
using TorleTec.Utils;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// The application's fixed configuration (ConfigMgr) as the views read it.
    /// </summary>
    public class ConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// Created once, when the class is first used.
        /// </summary>
        private static readonly ConfigViewModel m_instance = new ConfigViewModel();

        public static ConfigViewModel Instance
        {
            get { return m_instance; }
        }

        public string AboutInfoUrl
        {
            get { return ConfigMgr.Instance.ReadString("/Config/Values/AboutInfoUrl"); }
        }

        public bool BatchPrinting
        {
            get { return ConfigMgr.Instance.ReadBool("/Config/Features/BatchPrinting/Supported"); }
        }
    }
}
