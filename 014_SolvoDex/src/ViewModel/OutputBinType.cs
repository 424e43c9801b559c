
namespace SolvoDex.ViewModel
{
    /// <summary>
    /// The output type inside the printer that can be possible modified
    /// via the SolvoDex driver.
    /// </summary>
    public enum OutputBinType
    {
        /// <summary>
        /// Delivery tray at the middle
        /// </summary>
        Basket,

        /// <summary>
        /// Upper tray of the printer
        /// </summary>
        Stacker,
        
        /// <summary>
        /// Property not set up
        /// </summary>
        Unknown = -1
    }
}
