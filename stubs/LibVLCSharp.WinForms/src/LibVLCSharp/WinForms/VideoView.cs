// Stand-in for LibVLCSharp.WinForms (not served on NuGet): the VideoView control that 037 hosts the player in.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using LibVLCSharp.Shared;

namespace LibVLCSharp.WinForms
{
    /// <summary>
    /// A Windows Forms control whose native window the media player draws into: the player is handed the
    /// control's window handle once both exist, and the handle is taken back when the control's window goes.
    /// </summary>
    public class VideoView : Control
    {
        private MediaPlayer mediaPlayer;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MediaPlayer MediaPlayer
        {
            get => mediaPlayer;
            set
            {
                if (ReferenceEquals(mediaPlayer, value))
                {
                    return;
                }

                Detach();
                mediaPlayer = value;
                Attach();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Attach();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            Detach();
            base.OnHandleDestroyed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Detach();
                mediaPlayer = null;
            }

            base.Dispose(disposing);
        }

        private void Attach()
        {
            if (mediaPlayer != null && IsHandleCreated)
            {
                mediaPlayer.Hwnd = Handle;
            }
        }

        private void Detach()
        {
            if (mediaPlayer != null && IsHandleCreated && mediaPlayer.Hwnd == Handle)
            {
                mediaPlayer.Hwnd = IntPtr.Zero;
            }
        }
    }
}
