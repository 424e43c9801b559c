using System.Windows;

namespace GalbeLix
{
    /// <summary>
    /// An information message with one OK button.
    /// </summary>
    public partial class OKDialog : Window
    {
        public OKDialog(string title, string message)
        {
            InitializeComponent();
            Title = title;
            tbMessage.Text = message;
        }
    }
}
