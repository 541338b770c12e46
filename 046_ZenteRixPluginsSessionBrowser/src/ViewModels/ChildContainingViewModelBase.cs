using System.Linq;

using ZenteRix.Api;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ViewModels;

using System.Collections.Specialized;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    /// <summary>
    /// Implements the child-containing behavior for use in a tree.
    /// </summary>
    public abstract class ChildContainingViewModelBase : DisposableBindableBaseWithIndexer, IHierarchicalItem
    {
        #region Fields

        private bool isExpanded;
        private bool isSelected;

        #endregion

        #region Constructors

        protected ChildContainingViewModelBase(int level)
        {
            this.Level = level;
            // New tree nodes start expanded.
            this.IsExpanded = true;

            // Created once in the constructor and never replaced, so the handler attached here
            // stays bound for the lifetime of the object.
            this.Children = new DeferredNotificationObservableCollection<IHierarchicalItem>();
            this.Children.CollectionChanged += HandleChildrenCollectionChanged;
        }

        #endregion

        #region Event handlers

        protected void HandleChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // HasChildren is computed from Children, so every collection change has to raise it
            // for bindings to refresh.
            OnPropertyChanged("HasChildren");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Provides nonstrict indexed property access.
        /// </summary>
        public virtual string this[string name]
        {
            // Returns null for every name unless a subclass overrides it.
            get { return null; }
        }

        /// <summary>
        /// The children of this item.
        /// </summary>
        public DeferredNotificationObservableCollection<IHierarchicalItem> Children
        {
            get;
        }

        /// <summary>
        /// Gets a flag indicating whether the item has any children.
        /// </summary>
        public bool HasChildren
        {
            // The value is recomputed on each read; its change notification comes only from the
            // collection handler.
            get { return Children.Any(); }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether the item is expanded.
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set { SetProperty(ref isExpanded, value, "IsExpanded"); }
        }

        /// <summary>
        /// Unique within an SDKSessionBrowserViewModel.
        /// </summary>
        public abstract string Identifier {get; }

        /// <summary>
        /// Indicates a the children of the node are being asynchronously loaded.
        /// </summary>
        public virtual bool IsLoading
        {
            // Always false here; only subclasses that load children asynchronously report
            // otherwise.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets a flag indicating whether the item is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set { SetProperty(ref isSelected, value, "IsSelected"); }
        }

        /// <summary>
        /// Gets or sets the level that the item is in.
        /// </summary>
        public int Level { get; set; }

        #endregion

        #region Other methods

        protected override void OnDisposeManagedResources()
        {
            // Unsubscribes the handler so the collection no longer holds a reference back to this
            // item.
            Children.CollectionChanged -= HandleChildrenCollectionChanged;
        }

        #endregion
    }
}
