/*
 * Converts an image to base64 text in a chosen format, and redraws an image at a given size with
 * bicubic interpolation.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace myPortalSmartAddin.Helpers
{
    /// <summary>
    /// Picture helpers for the contact pictures sent to the server.
    /// </summary>
    internal static class ImageUtils
    {
        public static string ImageToBase64String(Image image, ImageFormat format)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, format);
                // The whole encoded image is held in memory; the source image stays the caller's
                // to dispose.
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public static Image ResizeImage(Image image, int width, int height)
        {
            // The new bitmap belongs to the caller; the aspect ratio is not kept, because the
            // image is stretched to width by height.
            var resized = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(resized))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(image, 0, 0, width, height);
            }
            return resized;
        }
    }
}
