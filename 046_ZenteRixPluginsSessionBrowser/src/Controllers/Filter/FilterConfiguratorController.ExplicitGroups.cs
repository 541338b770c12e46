using System.Collections.Generic;

namespace ZenteRix.Plugins.SessionBrowser.Controllers.Filter
{
    public partial class FilterConfiguratorController
    {
        /// <summary>
        /// Removes the names from the explicit groups; a group that still has ticked values stays shown.
        /// </summary>
        private void RemoveExplicitGroupName(IEnumerable<string> groupNames, bool saveState = false) {
            foreach (var groupName in groupNames) {
                ExplicitGroupsNames.Remove(groupName);
            }
            EnsureExplicitGroups();

            if (saveState)
                SaveState();
            OnConfiguratorChanged();
        }
    }
}
