using ZenteRix.Api;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// An item of a tree: its children.
    /// </summary>
    public interface IHierarchicalItem
    {
        DeferredNotificationObservableCollection<IHierarchicalItem> Children { get; }

        /// <summary>
        /// The item's depth in the tree (the roots' is 0).
        /// </summary>
        int Level { get; set; }

        bool IsSelected { get; set; }

        bool HasChildren { get; }
    }
}
