/*
 * Builds CompositeSessionItem instances behind an interface, so code holding an
 * ICompositeSessionItemFactory, such as the CompositeSessionItemFactory property of
 * ITimelineViewModelServices, can create session items without naming the concrete class.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Plugins.F1Timeline.Interfaces;
using ZenteRix.Plugins.F1Timeline.ViewModel;

namespace ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems
{
    internal interface ICompositeSessionItemFactory
    {
        ICompositeSessionItem Create(ICompareSetItem parentItem, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
            CompositeSessionIdentifier compositeSessionIdentifier, ITimelineViewModelServices timelineServices);
    }

    internal class CompositeSessionItemFactory : ICompositeSessionItemFactory
    {
        public ICompositeSessionItem Create(ICompareSetItem parentItem, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier,
            CompositeSessionIdentifier compositeSessionIdentifier, ITimelineViewModelServices timelineServices)
        {
            // Passes all four arguments unchanged to the CompositeSessionItem constructor, and
            // each call returns a new item.
            return new CompositeSessionItem(parentItem, compositeSessionContainerIdentifier, compositeSessionIdentifier, timelineServices);
        }
    }
}
