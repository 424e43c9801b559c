using System;
using HPrint.Properties;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// Main VM controller for the splash scree
    /// </summary>
    public class SplashScreenViewModel : TorleTec.Utils.ViewModelBase
    {
        /// <summary>
        /// Application Verson
        /// </summary>
        public string Version
        {
            get
            {
                // Prefixes the setup version with "v", so version 1.2.3 shows as "v1.2.3".
                return string.Format("v{0}", Setup.Version).ToString();
            }
        }

        /// <summary>
        /// Access to the configuration view model singleton
        /// </summary>
        public ConfigViewModel Config
        {
            get
            {
                return ConfigViewModel.Instance;
            }
        }
    }


}
