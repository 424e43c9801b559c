/*
 * Turns a bound collection of page view models, plus a display width and height, into a WPF image
 * of the first page's thumbnail scaled to fit that box. Convert checks the three bound values and
 * returns the placeholder image when the collection is null or the first page's thumbnail path is
 * empty. Otherwise it loads the thumbnail file with System.Drawing, shrinks it with
 * ThumbnailResizer, re-encodes it as JPEG in memory and hands the bytes to a BitmapImage.
 * Conversion is one-way only; ConvertBack throws.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.IO;
using System.Drawing.Imaging;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using SolvoDex.ViewModel;

namespace SolvoDex.Converters
{
    /// <summary>
    ///   Converter for JobPages.
    ///   Takes a JobPages collection and constructs a MultiThumbnail
    /// </summary>
    public class JobPagesToSinglePageThumbnailConverter : IMultiValueConverter
    {
        /// <summary>
        /// Placeholder image returned when the collection binding is null or the first page has an
        /// empty thumbnail path.
        /// </summary>
        readonly Uri thumbnailMissed = 
            new Uri("../images/imgExample.png", UriKind.RelativeOrAbsolute);

        #region Implement interface
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[1] and values[2] are the display width and height; if either is not a double
            // (for instance DependencyProperty.UnsetValue before layout), no image is produced.
            if(!(values[1] is Double) || !(values[2] is Double))
            {
                return null;
            }
            //first binding (the thumbnails) will be null when loading a printer
            if (!(values[0] is ObservableCollection<PageViewModel>) && 
                values[0] != null)
            {
                // A non-null value of any other type gets null, not the placeholder.
                return null;
            }
            //if the first binding is null return empty image
            if (values[0] == null)
                return new BitmapImage(thumbnailMissed);

            ObservableCollection<PageViewModel> jobPages =
                values[0] as ObservableCollection<PageViewModel>;

            // Rounds to whole pixels; Convert.ToInt32 uses banker's rounding, so 120.5 becomes 120
            // and 121.5 becomes 122.
            int displayWidth = System.Convert.ToInt32((Double)values[1]);
            int displayHeight = System.Convert.ToInt32((Double)values[2]);

            // An empty collection, or one holding a null page, is an error here, unlike a null
            // collection, which gets the placeholder.
            if (jobPages.Count == 0 || jobPages.Contains(null))
                throw new ArgumentException("Collection of Pages (jobPages) cannot be empty or contain null pages at this point."); 
            else 
            { 
                //transpose all ObservableCollection items to an array:
                PageViewModel[] refArray = 
                    new PageViewModel[jobPages.Count];
                // Only element 0 of the copy is used below.
                jobPages.CopyTo(refArray, 0);
                
                //get the first page 
                PageViewModel pageSelected = refArray[0];
                // Only an exactly empty path takes the placeholder.
                if (pageSelected.Thumbnail == string.Empty)
                    return new BitmapImage(thumbnailMissed);
                
                //we need to resize the page manually
                MemoryStream ms = new MemoryStream();
                // Thumbnail is used as a local file path. Both GDI+ objects are disposed when the
                // using block ends, so the scaled image is written into ms first.
                using (var image = System.Drawing.Image.FromFile(pageSelected.Thumbnail))
                using (var thumb = new Bitmap(image, ThumbnailResizer(displayWidth, displayHeight, image.Width, image.Height)))
                {
                    thumb.Save(ms, ImageFormat.Jpeg);
                }

                BitmapImage bi = new BitmapImage(); 
                bi.BeginInit(); 
                bi.DecodePixelWidth = displayWidth;
                // The BitmapImage reads from a new stream over a copy of the JPEG bytes, starting
                // at position 0; ms itself is left positioned at its end by Save.
                bi.StreamSource = new MemoryStream(ms.ToArray());
                bi.EndInit(); 
                return bi; 
            }
        }

        /// <summary>
        /// Fits an image inside a resizedWidth by resizedHeight box while keeping its aspect ratio.
        /// It first scales to the full width, and if the height then overflows, it scales to the
        /// full height instead. Example: box 200x100 and image 800x600 give 200x150 first; 150 &gt;
        /// 100, so the result is 100 high and 100*800/600 = 133 wide after integer division.
        /// </summary>
        public System.Drawing.Size ThumbnailResizer(int resizedWidth, int resizedHeight, int imageWidth, int imageHeight)
        {
            System.Drawing.Size newSize = new System.Drawing.Size(resizedWidth, (int)(((double)resizedWidth / (double)imageWidth) * imageHeight));
     
            if (newSize.Height > resizedHeight)
            {
                newSize.Height = resizedHeight;
                // Multiplies before dividing so that only the final integer division truncates.
                newSize.Width = (resizedHeight * imageWidth) / imageHeight;
            }
            return newSize;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Writing back through this binding always throws.
            throw new NotImplementedException();
        }
        #endregion
    }
}
