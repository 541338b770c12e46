using System;
using System.Windows.Forms;

namespace ZenteRix.Plugins.Controls.Helpers
{
    /// <summary>
    /// Running work on a Windows Forms control's thread.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Runs the action on the control's thread (marshalled when called from another thread); false, running nothing,
        /// when the control is disposed or has no window yet.
        /// </summary>
        public static bool TryInvoke(this Control control, Action action)
        {
            if (control == null || control.IsDisposed || !control.IsHandleCreated)
            {
                return false;
            }

            if (control.InvokeRequired)
            {
                try
                {
                    control.Invoke(action);
                }
                catch (ObjectDisposedException)
                {
                    return false;
                }
            }
            else
            {
                action();
            }

            return true;
        }
    }
}
