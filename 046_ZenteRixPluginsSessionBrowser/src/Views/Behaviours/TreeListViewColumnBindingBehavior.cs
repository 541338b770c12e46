/*
 * Keeps an Actipro TreeListView's columns in step with a bound collection of column view models,
 * in both directions. When the collection property is assigned or the collection raises changes, a
 * TreeListViewColumn is built for each item, tagged with attached Name and ViewModel values, and
 * added to the grid. Items and columns are paired only by that Name string. View-model
 * PropertyChanged events push width, visibility and display index into the column, while the
 * grid's resize, reorder and visibility events push them back. The template provider must be set
 * before any column is built, and AssociatedObject must be attached before the collection is
 * assigned, because building and removing columns go through it.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Grids;
using ZenteRix.Api;
using ZenteRix.Plugins.SessionBrowser.ViewModels;
using ZenteRix.Plugins.SessionBrowser.Views.TemplateSelectors;
using Microsoft.Xaml.Behaviors;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours
{
    [ExcludeFromCodeCoverage]
    internal class TreeListViewColumnBindingBehavior : Behavior<TreeListView>
    {
        /// <summary>
        /// Bound collection of column view models; its change callback moves the CollectionChanged
        /// subscription and rebuilds the columns.
        /// </summary>
        public static readonly DependencyProperty ColumnItemViewModelsProperty =
            DependencyProperty.Register(nameof(ColumnItemViewModels), typeof(DeferredNotificationObservableCollection<ISessionBrowserColumnItem>), typeof(TreeListViewColumnBindingBehavior),
                new PropertyMetadata(null, ColumnItemViewModelsPropertyChanged));

        /// <summary>
        /// Attached string stored on each generated column. FindViewOf and FindViewModelOf compare
        /// it with the view model's Name to pair the two, so items that share a Name resolve to the
        /// first match.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.RegisterAttached("Name", typeof(string), typeof(TreeListViewColumnBindingBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// Attached reference to the view model a column was built from; the sort behaviour reads
        /// it back to get the binding path and whether the column is sortable.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.RegisterAttached("ViewModel", typeof(ISessionBrowserColumnItem), typeof(TreeListViewColumnBindingBehavior),
                new PropertyMetadata(null));

        public static void SetViewModel(DependencyObject element, ISessionBrowserColumnItem value)
        {
            element.SetValue(ViewModelProperty, value);
        }

        public static ISessionBrowserColumnItem GetViewModel(DependencyObject element)
        {
            return (ISessionBrowserColumnItem)element.GetValue(ViewModelProperty);
        }

        public DeferredNotificationObservableCollection<ISessionBrowserColumnItem> ColumnItemViewModels
        {
            get { return (DeferredNotificationObservableCollection<ISessionBrowserColumnItem>)GetValue(ColumnItemViewModelsProperty); }
            set { SetValue(ColumnItemViewModelsProperty, value); }
        }

        /// <summary>
        /// Plain CLR property rather than a dependency property, so it is set directly instead of
        /// bound; AddViewFor throws InvalidOperationException while it is null.
        /// </summary>
        public SessionBrowserColumnItemTemplateProvider SessionBrowserColumnItemTemplateProvider { get; set; }

        public static string GetName(DependencyObject element)
        {
            return (string)element.GetValue(NameProperty);
        }

        public static void SetName(DependencyObject element, string value)
        {
            element.SetValue(NameProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // These grid events carry changes from the view to the view models: resizes and
            // reorders copy every column's width and index back, and a visibility toggle copies
            // that one flag.
            AssociatedObject.ColumnsResized += HandleAssociatedObjectColumnsResized;
            AssociatedObject.ColumnReordered += HandleAssociatedObjectColumnReordered;
            AssociatedObject.ColumnIsVisibleChanged += HandleAssociatedObjectColumnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.ColumnsResized -= HandleAssociatedObjectColumnsResized;
            AssociatedObject.ColumnReordered -= HandleAssociatedObjectColumnReordered;
            AssociatedObject.ColumnIsVisibleChanged -= HandleAssociatedObjectColumnIsVisibleChanged;
        }

        /// <summary>
        /// Builds one column for a view model, wires the view model's PropertyChanged to it and
        /// appends it after the existing columns, so columns first appear in collection order.
        /// </summary>
        private void AddViewFor(ISessionBrowserColumnItem columnItemViewModel)
        {
            if (SessionBrowserColumnItemTemplateProvider == null)
                throw new InvalidOperationException();

            var columnItemView = new TreeListViewColumn();
            
            SetName(columnItemView, columnItemViewModel.Name);
            SetViewModel(columnItemView, columnItemViewModel);
            
            // un-mutable
            columnItemView.Header = columnItemViewModel.Header;

            // default template
            DataTemplate template = SessionBrowserColumnItemTemplateProvider.GetTemplate(columnItemViewModel);
            // A template from the provider wins; when there is none, a generated TextBlock
            // template bound to the item's Binding is used.
            if (template != null)
                columnItemView.CellTemplate = template;
            else
                columnItemView.CellTemplate = CreateDefaultDataTemplate(columnItemViewModel);

            // Special columns (identifier, recorder, pinned, colour, overlay mode, primary) ignore
            // the view model's IsVisible: they show only when the provider supplied a template,
            // and the user can never toggle them.
            if (IsSpecialColumn(columnItemViewModel))
                columnItemView.IsVisible = template != null;
            else
                columnItemView.IsVisible = columnItemViewModel.IsVisible;
            columnItemView.CanToggleVisibility = !IsSpecialColumn(columnItemViewModel);

            // width
            if (double.IsNaN(columnItemViewModel.Width))
            {
                columnItemView.Width = GridLength.Auto;
            }
            else
            {
                columnItemView.Width = new GridLength(Math.Max(columnItemViewModel.Width, MinimumColumnWidth));
            }

            // we need to react to view model property changes
            columnItemViewModel.PropertyChanged += HandleColumnItemViewModelPropertyChanged;

            // The PropertyChanged subscription is removed in RemoveViewOf, but not when the
            // collection is reset.
            AssociatedObject.Columns.Add(columnItemView);
        }

        /// <summary>
        /// Creates a template of a Grid holding one TextBlock whose Text uses the view model's
        /// Binding. The automation id is the prefix plus the header, so a header "Name" gives
        /// "SessionSetView_Name".
        /// </summary>
        private DataTemplate CreateDefaultDataTemplate(ISessionBrowserColumnItem columnItemViewModel)
        {
            var dataTemplate = new DataTemplate();

            var gridElement = new FrameworkElementFactory(typeof(Grid));
            var textBlockElement = new FrameworkElementFactory(typeof(TextBlock));
            textBlockElement.SetBinding(TextBlock.TextProperty, columnItemViewModel.Binding);

            textBlockElement.SetValue(AutomationProperties.AutomationIdProperty, AutomationId + columnItemViewModel.Header);
            gridElement.AppendChild(textBlockElement);

            dataTemplate.VisualTree = gridElement;

            return dataTemplate;
        }

        /// <summary>
        /// On a new collection, builds a column for every existing item before subscribing, so
        /// items are not added twice. The old collection is unsubscribed and its columns are
        /// removed.
        /// </summary>
        private static void ColumnItemViewModelsPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // The callback is static and shared by all instances, so it first recovers the
            // behaviour instance and ignores any other owner.
            var owner = dependencyObject as TreeListViewColumnBindingBehavior;

            if (owner == null)
                return;

            var oldObservableCollection = dependencyPropertyChangedEventArgs.OldValue as DeferredNotificationObservableCollection<ISessionBrowserColumnItem>;
            var newObservableCollection = dependencyPropertyChangedEventArgs.NewValue as DeferredNotificationObservableCollection<ISessionBrowserColumnItem>;

            if (oldObservableCollection != null)
            {
                oldObservableCollection.CollectionChanged -= owner.HandleViewModelColumnItemsViewModelsChanged;

                // Iterates over a copied list while removing columns and unsubscribing.
                foreach (var columnItemViewModel in oldObservableCollection.ToList())
                    owner.RemoveViewOf(columnItemViewModel);
            }

            if (newObservableCollection != null)
            {
                foreach (var columnItemViewModel in newObservableCollection.ToList())
                    owner.AddViewFor(columnItemViewModel);

                newObservableCollection.CollectionChanged += owner.HandleViewModelColumnItemsViewModelsChanged;
            }
        }

        /// <summary>
        /// Finds the view model by the column's Name and copies the new visibility to it. Nothing
        /// happens if no collection is bound or no item matches.
        /// </summary>
        private void HandleAssociatedObjectColumnIsVisibleChanged(object sender, TreeListViewColumnEventArgs e)
        {
            var columnItem = ColumnItemViewModels?.FirstOrDefault(s => Equals(GetName(e.Column), s.Name));

            if (columnItem == null)
                return;

            columnItem.IsVisible = e.Column.IsVisible;
        }

        private void HandleAssociatedObjectColumnReordered(object sender, TreeListViewColumnEventArgs e)
        {
            SynchronizeColumnViewModelProperties();
        }

        private void HandleAssociatedObjectColumnsResized(object sender, RoutedEventArgs args)
        {
            SynchronizeColumnViewModelProperties();
        }

        /// <summary>
        /// Carries changes from the view model to the view. Only Width, IsVisible and DisplayIndex
        /// are handled; other property names are ignored, as are senders whose column can't be
        /// found.
        /// </summary>
        private void HandleColumnItemViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var columnItemViewModel = sender as ISessionBrowserColumnItem;

            if (columnItemViewModel == null)
                return;

            var columnItemView = FindViewOf(columnItemViewModel);

            if (columnItemView == null)
                return;

            switch (e.PropertyName)
            {
                case nameof(ISessionBrowserColumnItem.Width):
                    columnItemView.Width = double.IsNaN(columnItemViewModel.Width) ? GridLength.Auto : new GridLength(columnItemViewModel.Width);
                    break;
                case nameof(ISessionBrowserColumnItem.IsVisible):
                    columnItemView.IsVisible = columnItemViewModel.IsVisible;
                    break;
                case nameof(ISessionBrowserColumnItem.DisplayIndex):
                    // Move runs only when the index differs. After a reorder,
                    // SynchronizeColumnViewModelProperties writes DisplayIndex back; if that
                    // raises PropertyChanged, the index already matches, so the column is not
                    // moved again.
                    if (columnItemView.Index != columnItemViewModel.DisplayIndex)
                        AssociatedObject.Columns.Move(columnItemView.Index, columnItemViewModel.DisplayIndex);
                    break;
            }
        }

        /// <summary>
        /// A Reset clears every column and rebuilds from the current contents. Other actions remove
        /// columns for OldItems, then add columns for NewItems. A Replace therefore becomes a
        /// remove plus an append, and a Move removes the column and re-appends it at the end.
        /// </summary>
        private void HandleViewModelColumnItemsViewModelsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Clear removes every column in the grid, including any that were not built from
                // this collection.
                AssociatedObject.Columns.Clear();

                foreach (var columnItemViewModel in ColumnItemViewModels)
                    AddViewFor(columnItemViewModel);
            }
            else
            {
                if (e.OldItems != null)
                    foreach (var item in e.OldItems)
                    {
                        var oldColumnItemViewModel = item as ISessionBrowserColumnItem;

                        RemoveViewOf(oldColumnItemViewModel);
                    }

                if (e.NewItems != null)
                    foreach (var item in e.NewItems)
                    {
                        var newColumnItemViewModel = item as ISessionBrowserColumnItem;

                        AddViewFor(newColumnItemViewModel);
                    }
            }
        }

        /// <summary>
        /// True when any of the six role flags is set; AddViewFor gives such columns fixed
        /// visibility rules.
        /// </summary>
        private static bool IsSpecialColumn(ISessionBrowserColumnItem columnItem)
        {
            return columnItem.IsIdentifierColumn || columnItem.IsRecorderColumn || columnItem.IsPinnedColumn || columnItem.IsColorColumn || columnItem.IsOverlayModeColumn || columnItem.IsPrimaryColumn;
        }

        /// <summary>
        /// Unsubscribes first, then removes the column whose Name matches. If no column matches,
        /// only the unsubscription takes effect.
        /// </summary>
        private void RemoveViewOf(ISessionBrowserColumnItem columnItemViewModel)
        {
            columnItemViewModel.PropertyChanged -= HandleColumnItemViewModelPropertyChanged;

            TreeListViewColumn columnItemView = FindViewOf(columnItemViewModel);

            if (columnItemView != null)
            {
                AssociatedObject.Columns.Remove(columnItemView);
            }
        }

        private TreeListViewColumn FindViewOf(ISessionBrowserColumnItem columnItemViewModel)
        {
            return AssociatedObject.Columns.FirstOrDefault(s => string.Equals(GetName(s), columnItemViewModel.Name));
        }

        private ISessionBrowserColumnItem FindViewModelOf(TreeListViewColumn columnItemView)
        {
            return ColumnItemViewModels?.FirstOrDefault(s => string.Equals(GetName(columnItemView), s.Name));
        }

        /// <summary>
        /// Copies every column's current width (Auto becomes NaN) and position to its matching view
        /// model, skipping columns with no match. Each assignment may raise PropertyChanged, which
        /// flows back through HandleColumnItemViewModelPropertyChanged.
        /// </summary>
        private void SynchronizeColumnViewModelProperties()
        {
            if (ColumnItemViewModels == null || AssociatedObject == null)
                return;

            var columnViews = AssociatedObject.Columns.ToList();
            var columnViewModels = ColumnItemViewModels.ToList();

            foreach (var columnView in columnViews)
            {
                var columnViewModel = FindViewModelOf(columnView);

                if (columnViewModel == null)
                    continue;

                columnViewModel.Width = columnView.Width == GridLength.Auto ? double.NaN : columnView.Width.Value;
                columnViewModel.DisplayIndex = columnView.Index;
            }
        }

        /// <summary>
        /// Lower bound applied to a stored width when a column is first built.
        /// </summary>
        private const double MinimumColumnWidth = 20;
        /// <summary>
        /// Prefix for the automation id of the default template's TextBlock.
        /// </summary>
        private const string AutomationId = "SessionSetView_";
    }
}
