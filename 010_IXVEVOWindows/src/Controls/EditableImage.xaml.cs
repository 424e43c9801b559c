/*
 * Declares the interaction modes for an editable image, including panning, zooming and cropping.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace IXVEVO.Windows.Controls
{
    public enum EditMode { Default, Panning, Zooming, ZoomingIn, ZoomingOut, Cropping }
}
