using System.Windows.Controls;

namespace SolvoDex.ViewModel
{
    /// <summary>
    /// The discovery wizard's search choice (Page1): a radio button whose IsChecked is bound to the
    /// DiscoveryViewModel's search flags.
    /// </summary>
    public class RadioButtonExtended : RadioButton
    {
    }
}
