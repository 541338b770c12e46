using System;
using System.Windows.Forms;
using PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS;

namespace PRIDETIX.OCS.Settings.Example
{
    /// <summary>
    /// Opens the options dialog of the OCS analysis settings, which are kept in the current
    /// folder; OK saves them to the user's settings file there.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Manager.SettingsUpdated += (sender, e) => Console.WriteLine("Settings saved");
            Manager manager = new FolderManager(ApplicationIdentifier.OCS_Analysis);
            Console.WriteLine(manager.ShowOptionsForm());
        }
    }
}
