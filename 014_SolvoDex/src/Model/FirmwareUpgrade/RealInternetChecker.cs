/*
 * Exposes NetUtils' connection state through IInternetChecker, reading it afresh on every access.
 */
using SolvoDex.Utils;

namespace SolvoDex.Model.FirmwareUpgrade
{
    public class RealInternetChecker : IInternetChecker
    {
        public bool IsConnectedToInternet
        {
            get { return NetUtils.IsConnectedToInternet; }
        }
    }
}
