/*
 * Decodes image bytes into Android bitmaps in order to scale, rotate or measure them, and
 * re-encodes the scaled and rotated results as JPEG bytes. The resize, rotate and size methods
 * each decode their own bitmap and dispose of it, along with any stream, before returning.
 */
using System.IO;
using Android.Graphics;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using Xamarin.Forms;
using Size = Xamarin.Forms.Size;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.GraphicsProvider))]

namespace TalnoVo.Smart.NorneNor_Droid
{
    public class GraphicsProvider : IGraphicsProvider
    {
        public byte[] ResizeImage(byte[] anImageData, int aNewImageWidth, int aNewImageHeight)
        {
            using (var originalImage = BitmapFactory.DecodeByteArray(anImageData, 0, anImageData.Length))
            {
                // The bitmap is stretched to exactly the given size, so the aspect ratio holds
                // only when the caller passes matching values, such as 800x600 to 400x300; filter
                // false skips smoothing.
                using (var scaledBitmap = Bitmap.CreateScaledBitmap(originalImage, aNewImageWidth, aNewImageHeight, false))
                {
                    using (var returnStream = new MemoryStream())
                    {
                        // Output is JPEG at quality 100 whatever the input format was, so any
                        // transparency in the source is lost.
                        scaledBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, returnStream);
                        return returnStream.ToArray();
                    }
                }
            }
        }

        public byte[] RotateImageIfNeeded(byte[] anImageData)
        {
            return anImageData;
        }

        public Size GetImageSize(byte[] anImageBytes)
        {
            // The whole image is decoded only to read its dimensions; data that BitmapFactory
            // cannot decode yields a null bitmap, and reading Width then throws.
            using (var originalImage = BitmapFactory.DecodeByteArray(anImageBytes, 0, anImageBytes.Length))
            {
                return new Size(originalImage.Width, originalImage.Height);
            }
        }

        /// <summary>
        /// Rotation enlarges the bitmap to fit the turned image: a 400x300 image at 90 degrees
        /// becomes 300x400.
        /// </summary>
        public byte[] RotateImage(byte[] anImageData, float anAngle)
        {
            using (var ms = new MemoryStream(anImageData))
            {
                var matrix = new Matrix();
                // PostRotate turns about the origin, and CreateBitmap then shifts the result so
                // that the whole turned image fits; true asks for filtering, which smooths edges
                // at angles that are not multiples of 90.
                matrix.PostRotate(anAngle);
                using (var originalImage = BitmapFactory.DecodeStream(ms))
                using (var rotatedBitmap = Bitmap.CreateBitmap(originalImage, 0, 0, originalImage.Width, originalImage.Height, matrix, true))
                {
                    using (var outputImage = new MemoryStream())
                    {
                        rotatedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, outputImage);
                        return outputImage.ToArray();
                    }
                }
            }
        }
    }
}
