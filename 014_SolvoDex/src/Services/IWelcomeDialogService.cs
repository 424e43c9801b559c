namespace SolvoDex.Services
{
    /// <summary>
    /// Service to handle the appearance of the WelcomeDialog
    /// </summary>
    public interface IWelcomeDialogService
    {
        void Show();
        /// <summary>
        /// Tells whether the user ticked the option to skip the welcome dialog next time.
        /// </summary>
        bool DoNotShowAgain(); 
    }
}
