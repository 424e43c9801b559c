using System.Windows;

namespace GalbeLix
{
    /// <summary>
    /// Shown while the current printer's loaded rolls are retrieved (its alive check); the main
    /// window closes it when the view model says so.
    /// </summary>
    public partial class RollListProgress : Window
    {
        public RollListProgress()
        {
            InitializeComponent();
        }
    }
}
