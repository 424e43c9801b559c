namespace SolvoDex.Services
{
    /// <summary>
    /// Interface for an information message box shown to the user
    /// and canceled by default by the user.
    /// </summary>
    public interface IOKDialog
    {
        /// <summary>
        /// Shows the specified title and message in a dialog box
        /// with the distinctive button "Ok"
        /// </summary>
        void Show(string title, string message);
    }
}
