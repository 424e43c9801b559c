namespace SolvoDex.Services
{
    /// <summary>
    /// The dialog that asks the user to join the customer involvement program (usage metrics).
    /// </summary>
    public interface ICIPDialogService
    {
        void Show(bool? metricsEnabled);

        /// <summary>
        /// The user's answer once the dialog has closed; null when none was given.
        /// </summary>
        bool? EnableMetrics();
    }
}
