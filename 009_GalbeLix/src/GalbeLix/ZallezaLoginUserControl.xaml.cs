/*
 * User control whose code-behind only loads its XAML; layout and behaviour live in the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GalbeLix
{
    public partial class ZallezaLoginUserControl : UserControl
    {
        public ZallezaLoginUserControl()
        {
            InitializeComponent();
        }
    }
}
