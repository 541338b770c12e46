/*
 * Holds the WPF ImageSource that acts as the front buffer and raises PropertyChanged for Source
 * whenever a different instance is assigned. Client detail changes set a protected flag that
 * derived classes can use to rebuild the image.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace ZenteRix.Graphics.Renderer
{
    internal abstract class ImageSourceFrontBufferBase : FrontBufferBase, Graphics.Api.Interfaces.IGraphicsFrontBufferImageSource, INotifyPropertyChanged
    {
        private ImageSource frontBuffer;
        /// <summary>
        /// True only after client details with a positive width and height; a zero or negative size
        /// clears it.
        /// </summary>
        protected bool ResetFrontBuffer;

        public event PropertyChangedEventHandler PropertyChanged;

        public ImageSource Source
        {
            get
            {
                return frontBuffer;
            }
            protected set
            {
                // Assigning the same instance raises nothing; only a change of reference notifies.
                if (ReferenceEquals(frontBuffer, value))
                {
                    return;
                }

                frontBuffer = value;
                NotifyPropertyChanged();
            }
        }

        protected override bool OnSetClientDetails()
        {
            if ((ClientDetails.PixelWidth > 0) && (ClientDetails.PixelHeight > 0))
            {
                ResetFrontBuffer = true;
            }
            else
            {
                ResetFrontBuffer = false;
            }
            // Always reports success, whatever the size.
            return true;
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
