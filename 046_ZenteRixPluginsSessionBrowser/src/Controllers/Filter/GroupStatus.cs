/*
 * One entry from AvailableGroups: a group's name, its display name, whether it shows, and whether
 * the source supplied it.
 */
namespace ZenteRix.Plugins.SessionBrowser.Controllers.Filter
{
    public class GroupStatus
    {
        #region Properties

        public bool Inferred { get; set; }
        public string MenuName { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; }

        #endregion
    }
}
