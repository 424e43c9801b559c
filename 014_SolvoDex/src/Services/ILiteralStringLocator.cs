namespace SolvoDex.Services
{
    /// <summary>
    /// Service to obtain the component Warning literal
    /// </summary>
    public interface ILiteralStringLocator
    {
        /// <summary>
        /// Maps a literal id to its display text, the same ids that ShowWarningListWindow receives.
        /// </summary>
        string GetStringNames(string idString);
    }
}
