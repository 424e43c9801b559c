/*
 * Converts a .NET Image to an OLE IPictureDisp through AxHost's protected static converter.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using stdole;

namespace MisaVik
{ 
	public sealed class ConvertImage : AxHost
	{
		/// <summary>
		/// Private, so the class only serves its static Convert method.
		/// </summary>
		private ConvertImage() : base(null) { }

		public static IPictureDisp Convert(Image image)
		{
			return GetIPictureDispFromPicture(image) as IPictureDisp;
		}
	}
}
