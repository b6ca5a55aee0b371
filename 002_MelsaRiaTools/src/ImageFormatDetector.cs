/*
 * Identifies an image's format from its first bytes by comparing them with fixed signatures for
 * BMP, GIF, PNG, TIFF and JPEG, and maps the result to a lowercase file extension.
 * GetImageFormatFileExtension calls GetImageFormat, so both follow the same rules for short or
 * unknown data.
 */
using System;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;

namespace MelsaRia.Tools
{   
    public class ImageFormatDetector
    {
        public static ImageFormat GetImageFormat(byte[] imageByteArray)
        {
            // Four bytes are copied below, so null or shorter input returns null before any copy.
            if (imageByteArray == null || imageByteArray.Length < 4)
            {
                return null;
            }

            var bmp = Encoding.ASCII.GetBytes("BM");
            var gif = Encoding.ASCII.GetBytes("GIF");
            var png = new byte[] { 137, 80, 78, 71 };
            var tif = new byte[] { 73, 73, 42 };
            var tif1 = new byte[] { 77, 77, 42 };
            var jpg = new byte[] { 255, 216, 255, 224 };
            var jpg1 = new byte[] { 255, 216, 255, 225 };

            var headerBytes = new byte[4];

            Buffer.BlockCopy(imageByteArray, 0, headerBytes, 0, 4);

            // Each signature is compared only with as many leading bytes as it has, and the first
            // match in this order wins.
            if (bmp.SequenceEqual(headerBytes.Take(bmp.Length)))
                return ImageFormat.Bmp;

            if (gif.SequenceEqual(headerBytes.Take(gif.Length)))
                return ImageFormat.Gif;

            if (png.SequenceEqual(headerBytes.Take(png.Length)))
                return ImageFormat.Png;

            // TIFF and JPEG each have two accepted signatures, checked one after the other.
            if (tif.SequenceEqual(headerBytes.Take(tif.Length)))
                return ImageFormat.Tiff;

            if (tif1.SequenceEqual(headerBytes.Take(tif1.Length)))
                return ImageFormat.Tiff;

            if (jpg.SequenceEqual(headerBytes.Take(jpg.Length)))
                return ImageFormat.Jpeg;

            if (jpg1.SequenceEqual(headerBytes.Take(jpg1.Length)))
                return ImageFormat.Jpeg;

            return null;
        }

        public static string GetImageFormatFileExtension(byte[] imageByteArray)
        {
            string returnValue = string.Empty;

            var format = ImageFormatDetector.GetImageFormat(imageByteArray);

            if(format != null)
            {
                if(format == ImageFormat.Tiff)
                {
                    return "tif";
                }
                else if(format == ImageFormat.Jpeg)
                {
                    return "jpg";
                }
                else if(format == ImageFormat.Png)
                {
                    return "png";
                }
                else if(format == ImageFormat.Bmp)
                {
                    return "bmp";
                }
                else if(format == ImageFormat.Gif)
                {
                    return "gif";
                }
            }//done with not null

            // Null, short or unrecognised data gives an empty string, not null.
            return returnValue;
        }
    }// end of class 
}
