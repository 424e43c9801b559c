/*
 * Dims and blurs an owner window while a subclass shows a modal dialog: CreateBlurEffect sets a
 * 2-pixel blur and a half-opaque gray mask, and DeleteBlurEffect clears both.
 */
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media;

namespace GalbeLix
{
    public abstract class BaseBlurrScreenService 
    {
        /// <summary>
        /// The effect methods use this window without a null check, so subclasses call them only
        /// when it is set.
        /// </summary>
        protected Window parent;

        public BaseBlurrScreenService(Window parent)
        {
            this.parent = parent;
        }
        
        protected void CreateBlurEffect()
        {
            BlurEffect myRadialBlur = new BlurEffect();
            myRadialBlur.Radius = 2; // Specify blur radius.
            Brush myBrush = new SolidColorBrush(System.Windows.Media.Colors.DarkGray);
            myBrush.Opacity = 0.5;
            parent.OpacityMask = myBrush;
            parent.Effect = myRadialBlur;
        }

        protected void DeleteBlurEffect()
        {
            parent.Effect = null;
            parent.OpacityMask = null;
        }


    }
}
