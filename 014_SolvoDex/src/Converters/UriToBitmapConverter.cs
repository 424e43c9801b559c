/*
 * Turns a bound file path string, plus a display width and height, into a WPF image scaled to fit
 * that box. Convert returns null for missing or mistyped inputs. For paths ending in "jpg", it
 * loads the file with System.Drawing, shrinks it with ThumbnailResizer, re-encodes it as JPEG in
 * memory and wraps the bytes in a BitmapImage. Any other path gets the placeholder image.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using System.IO;
using System.Drawing.Imaging;
using System.Globalization;
using System.Drawing;
namespace SolvoDex.Converters
{
    /// <summary>
    ///   Multi value converter takes a source (String Uri, int displayWidth, int displayHeight)
    ///   and converts it to a Bitmap resized according to display size
    /// </summary>
    public class UriToBitmapConverter : IMultiValueConverter
    {
        readonly Uri thumbnailMissed = 
            new Uri("../images/imgExample.png", UriKind.RelativeOrAbsolute);

        #region Implement interface
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or empty path, or a width or height that is not a double, yields null instead
            // of an image.
            if(!(values[0] is String) || String.IsNullOrEmpty((String)values[0])
                ||!(values[1] is Double) || !(values[2] is Double))
            {
                return null;
            }

            Uri thumbUri;
            try
            {
                // The Uri only checks that the string is an absolute, well-formed URI; the file is
                // later opened from the raw string, not from thumbUri.
                thumbUri = new Uri((String)values[0]);
            }
            catch
            {
                // Any parse failure, including a relative path, reaches the binding as an
                // ArgumentException.
                throw new ArgumentException("the Uri is not well formed");
            }
            int displayWidth = System.Convert.ToInt32((Double)values[1]);
            int displayHeight = System.Convert.ToInt32((Double)values[2]);

            // Case-sensitive suffix test: "a.jpg" passes, while "a.JPG" and "a.jpeg" fall through
            // to the placeholder.
            if (values[0].ToString().EndsWith("jpg"))
            {
                MemoryStream ms = new MemoryStream();
                using (var image = Image.FromFile(values[0].ToString()))
                using (var thumb = new Bitmap(image, ThumbnailResizer(displayWidth, displayHeight, image.Width, image.Height)))
                {
                    thumb.Save(ms, ImageFormat.Jpeg);
                }

                BitmapImage bi = new BitmapImage(); 
                bi.BeginInit(); 
                bi.DecodePixelWidth = displayWidth; 
                // Fresh stream over a copy of the bytes, starting at position 0, because Save
                // leaves ms positioned at its end.
                bi.StreamSource = new MemoryStream(ms.ToArray());
                bi.EndInit(); 
                return bi; 
            }
            // Non-jpg paths never open the file.
            return new BitmapImage(thumbnailMissed);
        }

        /// <summary>
        /// Same fit-to-box rule. Example: box 300x300 and image 600x400 give width 300 and height
        /// 0.5*400 = 200, which fits, so 300x200 is returned unchanged.
        /// </summary>
        public System.Drawing.Size ThumbnailResizer(int resizedWidth, int resizedHeight, int imageWidth, int imageHeight)
        {
            System.Drawing.Size newSize = new System.Drawing.Size(resizedWidth, (int)(((double)resizedWidth / (double)imageWidth) * imageHeight));
     
            if (newSize.Height > resizedHeight)
            {
                newSize.Height = resizedHeight;
                newSize.Width = (resizedHeight * imageWidth) / imageHeight;
            }
            return newSize;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way converter; writing back always throws.
            throw new NotImplementedException();
        }
        #endregion
    }
}
