/*
 * Builds one node of a group tree that wraps an IBrowserGroup, reading Description and Identifier
 * from it and holding the IsExpanded, IsSelected and IsVisible flags for the view. Each node owns
 * a collection of child nodes. The node listens to PropertyChanged on each child that is added to
 * that collection and expands itself when a child becomes selected or expanded. Because every
 * level listens to the level below, selecting a deep node can expand each ancestor in turn, as
 * long as SetProperty announces each change.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;


namespace ZenteRix.Plugins.GroupedBrowser.ViewModels
{
    public sealed class BrowserGroupViewModel : ViewModelBase
    {
        #region Private Properties

        private bool isExpanded;
        private bool isSelected;
        private bool isVisible = true;

        #endregion

        #region Public Properties

        /// <summary>
        /// Child nodes of this group; the change handler hooked up in the constructor keeps this
        /// group subscribed to the children in this collection.
        /// </summary>
        public ObservableCollection<BrowserGroupViewModel> BrowserGroupViewModels { get; } = new ObservableCollection<BrowserGroupViewModel>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes new instance of BrowserGroupViewModel.
        /// </summary>
        /// <param name="group">Browser group.</param>
        public BrowserGroupViewModel(IBrowserGroup group)
        {
            Group = group;

            // Subscribing in the constructor means children added after construction are listened
            // to; the handler is never detached from this collection.
            BrowserGroupViewModels.CollectionChanged += HandleBrwserGroupViewModelsCollectionChanged;
        }

        #endregion

        #region Public Properties

        public string Description
        {
            get { return Group.Description; }
        }

        public IBrowserGroup Group { get; }

        public string Identifier
        {
            get { return Group.Identifier; }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { this.SetProperty(ref isExpanded, value); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { this.SetProperty(ref isSelected, value); }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { this.SetProperty(ref isVisible, value); }
        }

        #endregion

        #region Private Methods

        private void HandleBrwserGroupViewModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var newItems = (e.NewItems ?? new object[] { }).Cast<BrowserGroupViewModel>().ToList();
            var oldItems = (e.OldItems ?? new object[] { }).Cast<BrowserGroupViewModel>().ToList();
            // Items that are in both the new and old lists, such as a Move or a Replace of the
            // same instance, fall out of both differences, so they are not subscribed twice or
            // dropped. A Reset gives null for both lists, which become empty lists here, so
            // nothing changes.
            var itemsToSubscribeTo = newItems.Except(oldItems);
            var itemsToUnsubscribeFrom = oldItems.Except(newItems);

            foreach (var viewModel in itemsToSubscribeTo)
            {
                SubscribeToChildEvents(viewModel);
            }

            foreach (var viewModel in itemsToUnsubscribeFrom)
            {
                UnsubscribeFromChildEvents(viewModel);
            }
        }

        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var parentViewModel = sender as BrowserGroupViewModel;

            if (parentViewModel == null)
            {
                return;
            }

            // Despite its name, the sender is the child that raised the event; only a change to
            // true expands this group, and a child collapsing or being deselected leaves this
            // group as it is.
            if (e.PropertyName == "IsSelected" && parentViewModel.IsSelected)
            {
                IsExpanded = true;
            }

            if (e.PropertyName == "IsExpanded" && parentViewModel.IsExpanded)
            {
                IsExpanded = true;
            }
        }

        private void SubscribeToChildEvents(BrowserGroupViewModel model)
        {
            model.PropertyChanged += ModelOnPropertyChanged;
        }

        private void UnsubscribeFromChildEvents(BrowserGroupViewModel model)
        {
            model.PropertyChanged -= ModelOnPropertyChanged;
        }

        #endregion
    }
}
