using System.Windows.Controls;

namespace TorleTec.Controls.TruePreview
{
    /// <summary>
    /// The print preview area of the main window. Nothing in the code sets or reads it, so it is
    /// a plain control that shows nothing.
    /// </summary>
    public class TruePreview : Control
    {
    }
}
