using SolvoDex.ViewModel;

namespace SolvoDex.Services
{
    /// <summary>
    /// Interface that carries on when the user wants to
    /// add a new device or if he only wants
    /// to update the small format subsystem
    /// </summary>
    public interface ISmallFormatDiscoveryService
    {
        /// <summary>
        /// The caller supplies the DiscoveryViewModel that becomes the data context of the shown
        /// view.
        /// </summary>
        void Show(DiscoveryViewModel datacontext);
    }
}
