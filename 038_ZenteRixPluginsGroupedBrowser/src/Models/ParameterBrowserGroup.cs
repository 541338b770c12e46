/*
 * Parameter browser group whose constructor copies a parameter group's identifier and description
 * and wraps each child group recursively.
 */
using System.Linq;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Models
{
    internal sealed class ParameterBrowserGroup : BrowserGroup
    {
        #region Constructors

        public ParameterBrowserGroup(IParameterGroup parameterGroup)
        {
            Identifier = parameterGroup.Identifier;
            Description = parameterGroup.Description;
            // Assigned directly, so these children bypass the base dictionary:
            // GetGroupByIdentifier finds none of them, and a later Add replaces them.
            Groups = parameterGroup.ParameterGroups.Select<IParameterGroup, IBrowserGroup>(x => new ParameterBrowserGroup(x)).ToList();
        }

        public ParameterBrowserGroup(string identifier,
                                     string name) : base(identifier, name) { }

        #endregion
    }
}
