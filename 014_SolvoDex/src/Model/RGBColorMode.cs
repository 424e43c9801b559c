/*
 * Wraps an RGB color mode value so that two instances compare equal, and hash alike, whenever
 * their ColorMode values are equal.
 */
using System;
using AppDataWrapperNS;

namespace SolvoDex.Model
{
    public class RGBColorMode
    {
        public RGBColorMode(ERGBColorModeW rgbColorMode)
        {
            ColorMode = rgbColorMode;
        }

        /// <summary>
        /// The property is settable, so changing it on an instance already held in a hash-based
        /// collection changes that instance's hash code.
        /// </summary>
        public ERGBColorModeW ColorMode { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) {return false; }
            RGBColorMode rgbColorMode = obj as RGBColorMode;
            if (rgbColorMode == null) { return false; }
            if (!ColorMode.Equals(rgbColorMode.ColorMode))
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return ColorMode.GetHashCode();
        }
    }
}
