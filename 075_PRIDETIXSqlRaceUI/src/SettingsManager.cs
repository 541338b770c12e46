using System.Collections.Generic;
using PRIDETIX.SqlRace.UI.ViewModels;
using PRIDETIX.SqlRace.UI.Views;

namespace PRIDETIX.SqlRace.UI
{
    /// <summary>
    /// Shows settings sections in a modal settings dialog; OK saves every section.
    /// </summary>
    public static class SettingsManager
    {
        public static void ShowSettingsDialog(string title, IEnumerable<ISettingsUI> settingsUis)
        {
            var view = new SettingsView(new SettingsViewModel(title, settingsUis));
            view.ShowDialog();
        }
    }
}
