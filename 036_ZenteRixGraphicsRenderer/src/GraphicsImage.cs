/*
 * Wraps a GDI+ image loaded from a file path, reports load failures as an error code plus message
 * instead of throwing, and disposes the image along with itself.
 */
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using GDI = System.Drawing;
using IO = System.IO;

namespace ZenteRix.Graphics.Renderer
{
    [ExcludeFromCodeCoverage]
    internal sealed class GraphicsImage : DisposableBase, IGraphicsImage
    {
        public GDI.Image Image { get; private set; }

        public ImageLoadErrorCode Load(string imageFilePath, out string errorMessage)
        {
            // Success leaves the message empty; on failure, Image keeps whatever it held before
            // the call.
            errorMessage = string.Empty;

            try
            {
                Image = new GDI.Bitmap(imageFilePath);
            }
            catch (IO.FileNotFoundException fileNotFoundException)
            {
                errorMessage = fileNotFoundException.Message;
                return ImageLoadErrorCode.FileNotFound;
            }
            catch (Exception exception)
            {
                // Any other failure, such as a file that is not a valid image, becomes Unknown
                // with the exception's message.
                errorMessage = exception.Message;
                return ImageLoadErrorCode.Unknown;
            }

            return ImageLoadErrorCode.Ok;
        }

        protected override void OnDisposeManagedResources()
        {
            Image?.Dispose();
        }
    }
}
