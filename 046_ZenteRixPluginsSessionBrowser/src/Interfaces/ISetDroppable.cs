/*
 * Extends IDroppable with a Drop overload whose target is a composite session view model.
 */
using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface ISetDroppable : IDroppable
    {
        bool Drop(object data, ICompositeSessionViewModel dropTarget);
    }
}
