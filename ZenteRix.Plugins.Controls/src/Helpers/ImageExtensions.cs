using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Media.Imaging;
using ZenteRix.Api.Core.Diagnostics;

namespace ZenteRix.Plugins.Controls.Helpers
{
    public static class ImageExtensions
    {
        /// <summary>
        /// The bitmap as PNG bytes; null (the failure logged) when it cannot be written.
        /// </summary>
        public static byte[] ConvertPngBitmapToByteArray(this Bitmap bitmap, ILogger logger)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, ImageFormat.Png);
                    return stream.ToArray();
                }
            }
            catch (Exception ex) when (ex is ExternalException || ex is ArgumentException)
            {
                logger.Error("Cannot write the image as PNG", ex);
                return null;
            }
        }

        /// <summary>
        /// The WPF bitmap as PNG bytes; null (the failure logged) when it cannot be encoded.
        /// </summary>
        public static byte[] ConvertPngBitmapImageToByteArray(this BitmapImage bitmapImage, ILogger logger)
        {
            try
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    return stream.ToArray();
                }
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is NotSupportedException || ex is IOException)
            {
                logger.Error("Cannot encode the image as PNG", ex);
                return null;
            }
        }
    }
}
