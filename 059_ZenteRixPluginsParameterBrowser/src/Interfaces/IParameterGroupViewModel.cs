/*
 * Describes one node in a nested tree of parameter groups: the wrapped group, its text, a settable
 * visibility flag and observable child nodes.
 */
using ZenteRix.Api.Data.Parameters;
using System.Collections.ObjectModel;

namespace ZenteRix.Plugins.ParameterBrowser.Interfaces
{
    internal interface IParameterGroupViewModel
    {
        string Description { get; }
        string Identifier { get; }
        bool IsVisible { get; set; }
        IParameterGroup ParameterGroup { get; }
        ObservableCollection<IParameterGroupViewModel> ParameterGroupViewModels { get; }
    }
}
