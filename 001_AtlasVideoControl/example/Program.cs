using System;
using System.Windows.Forms;

namespace AtlasVideoControl.Example
{
    /// <summary>
    /// Hosts the video control in a window, as the ATLAS application hosts it in a display pane.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            var form = new Form { Text = "Video - pane 1", ClientSize = new System.Drawing.Size(350, 350) };
            form.Controls.Add(new VideoControl { Dock = DockStyle.Fill });
            Application.Run(form);
        }
    }
}
