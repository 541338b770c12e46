/*
 * Processor browser group that adds nothing to the base group's identifier, description and child
 * handling.
 */
namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    internal sealed class ProcessorBrowserGroup : BrowserGroup
    {
        #region Constructors

        public ProcessorBrowserGroup(string identifier,
                                     string description) : base(identifier, description) { }

        #endregion
    }
}
