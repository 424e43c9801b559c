/*
 * Exposes data for an about view: a version string built as Version, a dot, then Build, and the
 * shared ConfigViewModel instance.
 */
using System;
using TorleTec.Utils;
using HPrint.Properties;

namespace SolvoDex.ViewModel
{
    public class AboutViewModel : ViewModelBase
    {
        public string Version
        {
            get { return Setup.Version + "." + Setup.Build; }
        }

        public ConfigViewModel Config
        {
            get { return ConfigViewModel.Instance; }
        }
    }
}
