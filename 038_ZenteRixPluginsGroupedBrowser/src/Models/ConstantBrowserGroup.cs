/*
 * Constant browser group that adds nothing to the base group's identifier, description and child
 * handling.
 */
namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    internal sealed class ConstantBrowserGroup : BrowserGroup
    {
        #region Constructors

        public ConstantBrowserGroup(string identifier,
                                    string description) : base(identifier, description) { }

        #endregion
    }
}
