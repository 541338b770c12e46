using System;
using System.Windows.Forms;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// Runs an action on a control's UI thread, so that handlers raised on worker threads can
    /// update the form.
    /// </summary>
    internal static class ControlExtensions
    {
        public static void ActionInvoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
