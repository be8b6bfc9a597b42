using System;
using System.Windows.Forms;
using System.Drawing;
using stdole;

namespace LorraLin
{
    /// <summary>
    /// helper class to convert .net image to ole image
    /// </summary>
    public sealed class ConvertImage : AxHost
    {
        /// <summary>
        /// Calls the base constructor with a null class ID. No instance is ever made; the type
        /// exists only to reach the protected static converter on AxHost.
        /// </summary>
        private ConvertImage()
            : base(null)
        {
            // create a dummy object 
        }

        /// <summary>
        /// funtion to convert .net image to ole image
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public static IPictureDisp Convert(Image image)
        {
            return (IPictureDisp)GetIPictureDispFromPicture(image);
        }

    }
}
