using System;
using System.Collections.Generic;

namespace PRIDETIX.OCS.Settings.Forms
{
    /// <summary>
    /// The settings that the options dialog hands to the manager: the whole list to save, or the
    /// ones to reset to their defaults.
    /// </summary>
    public class SettingsEventArgs : EventArgs
    {
        public SettingsEventArgs(List<Setting> settings)
        {
            Settings = settings;
        }

        public List<Setting> Settings { get; }
    }
}
