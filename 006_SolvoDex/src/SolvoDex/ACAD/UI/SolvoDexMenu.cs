namespace SolvoDex.ACAD.UI
{
    /// <summary>
    /// Base definitions for a SolvoDex Toolbar or SolvoDex Web Browser Toolbar
    /// </summary>
    public interface SolvoDexMenu
    {
        /// <summary>
        /// Attach, Refresh and Detach form the lifecycle of a plug-in menu.
        /// </summary>
        void Attach();
        void Refresh();
        void Detach();
    }
}
