/*
 * Base tree node view model that handles tri-state check propagation, lazy child loading and
 * upward expansion. Checking a node pushes a definite value down to loaded children. The parent
 * then recomputes its own state from all its children, and this can climb to the root. A
 * collection-change handler resubscribes every child, so IsChecked and IsSelected changes on
 * children reach protected virtual hooks that do nothing here.
 */
using ZenteRix.Api;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels.DataSource
{
    internal class TreeViewItemViewModel : ViewModelBase, ITreeViewItemViewModel
    {
        /// <summary>
        /// Starts unchecked, not indeterminate. isEnabled starts false, which blocks selection
        /// until IsEnabled is set.
        /// </summary>
        private bool? isChecked = false;
        private bool isEnabled;
        private bool isExpanded;
        private bool isSelected;

        public TreeViewItemViewModel(ITreeViewItemViewModel parent)
        {
            this.ChildrenLoaded = false;
            this.Parent = parent;

            this.Children = new DeferredNotificationObservableCollection<ITreeViewItemViewModel>();
            this.Children.CollectionChanged += this.HandleCollectionChanged;
        }

        private TreeViewItemViewModel()
        {
            this.ChildrenLoaded = false;
        }

        public IDeferredNotificationObservableCollection<ITreeViewItemViewModel> Children { get; private set; }

        public bool ChildrenLoaded { get; protected set; }

        public virtual string ImageResource { get; set; }

        public virtual bool? IsChecked
        {
            get => this.isChecked;
            set => this.SetIsChecked(value, true, true);
        }

        public virtual bool IsEnabled
        {
            get => this.isEnabled;
            set => this.SetProperty(ref this.isEnabled, value, nameof(this.IsEnabled));
        }

        public virtual bool IsExpanded
        {
            get => this.isExpanded;
            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    this.NotifyPropertyChanged(nameof(this.IsExpanded));
                }

                // Runs even when the value did not change. Each TreeViewItemViewModel parent
                // repeats this, so expanding a deep node opens its ancestors.
                if (this.isExpanded && (this.Parent != null))
                {
                    this.Parent.IsExpanded = true;
                }

                // The first assignment, true or false, triggers the one-time load. The flag is set
                // only after LoadChildren returns, so a load that throws is retried on the next
                // assignment.
                if (!this.ChildrenLoaded)
                {
                    this.LoadChildren();
                    this.ChildrenLoaded = true;
                }
            }
        }

        public virtual bool IsSelected
        {
            get => this.isSelected;
            set
            {
                // While the node is disabled, both selecting and deselecting are ignored.
                if ((this.isSelected == value) || !this.isEnabled)
                {
                    return;
                }

                this.isSelected = value;
                this.NotifyPropertyChanged(nameof(this.IsSelected));
            }
        }

        public virtual string Name { get; set; }

        public ITreeViewItemViewModel Parent { get; set; }

        public void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (this.isChecked == value)
            {
                return;
            }

            this.isChecked = value;

            // A null value is not pushed down, and children that are not loaded are skipped.
            // Children get updateParent false, so they do not each recompute this node mid-loop.
            if (updateChildren && this.isChecked.HasValue && this.ChildrenLoaded)
            {
                foreach (var childViewModel in this.Children)
                {
                    childViewModel.SetIsChecked(this.isChecked, true, false);
                }
            }

            // The parent rechecks only after this node's own value and its children are settled.
            if (updateParent)
            {
                this.Parent?.VerifyCheckState();
            }

            this.NotifyPropertyChanged(nameof(this.IsChecked));
        }

        public void VerifyCheckState()
        {
            // For example, children true and true give true, true and false give null, and no
            // children give null. The result is set without touching the children, which would
            // otherwise overwrite their mixed values.
            bool? state = null;

            for (int i = 0; i < this.Children.Count; i++)
            {
                var current = this.Children[i].IsChecked;

                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }

            this.SetIsChecked(state, false, true);
        }

        protected virtual void HandleIsCheckedChanged(IDataSourceViewModel dataSourceViewModel)
        {
        }

        protected virtual void HandleIsSelectedChanged(IDataSourceViewModel dataSourceViewModel)
        {
        }

        protected virtual void LoadChildren()
        {
        }

        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Removing before adding keeps each child subscribed exactly once, however often the
            // collection changes.
            foreach (var child in this.Children)
            {
                child.PropertyChanged -= this.HandlePropertyChanged;
                child.PropertyChanged += this.HandlePropertyChanged;
            }
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Any child raising IsChecked or IsSelected must implement IDataSourceViewModel, or
            // the cast throws.
            if (eventArgs.PropertyName.Equals(nameof(this.IsChecked)))
            {
                this.HandleIsCheckedChanged((IDataSourceViewModel)sender);
            }

            if (eventArgs.PropertyName.Equals(nameof(this.IsSelected)))
            {
                this.HandleIsSelectedChanged((IDataSourceViewModel)sender);
            }
        }
    }
}
