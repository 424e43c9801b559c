namespace SolvoDex.ACAD.Model
{
    /// <summary>
    /// Passes all four selections in one call; the bool reports whether it was accepted.
    /// </summary>
    internal interface IHPrint
    {
        /// <summary>
        /// Send a given output style to SolvoDex to use it as the new current output style
        /// </summary>
        /// <param name="styleName">Output style name</param>
        bool SendToHPIP(string mediaName, string styleName,
                                    string pageSetupName, string presetName);
    }

}
