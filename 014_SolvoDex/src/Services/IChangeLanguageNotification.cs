namespace SolvoDex.Services
{
    /// <summary>
    /// The notice shown when the user changes the language: whether to change it, and whether to
    /// restart the application now.
    /// </summary>
    public interface IChangeLanguageNotification
    {
        void Show(out bool changeLanguage, out bool restart);
    }
}
