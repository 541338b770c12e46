/*
 * Code-behind for the grouped browser control that connects UI events to its
 * IGroupedBrowserViewModel. The constructor subscribes to the search box focus events,
 * DataContextChanged and the item grid's double-click. It also binds DoubleClickItemCommand
 * one-way to the DataContext's ItemGridActionSelectedCommand. Search box focus changes are written
 * to the model's HasKeyboardFocus, and a double-click on a data cell runs the bound command with a
 * null parameter. Dispose removes the focus and DataContextChanged handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;

namespace ZenteRix.Plugins.GroupedBrowser.Views
{
    public sealed partial class GroupedBrowserView : UserControl, IDisposable, IGroupedBrowserView
    {
        public readonly static DependencyProperty GroupedBrowserTopRightTemplateProperty
            = DependencyProperty.Register("GroupedBrowserTopRightTemplate",
                                          typeof(DataTemplate),
                                          typeof(GroupedBrowserView),
                                          new PropertyMetadata(null));

        public readonly static DependencyProperty DoubleClickItemCommandProperty
            = DependencyProperty.Register("DoubleClickItemCommand",
                                           typeof(ICommand),
                                           typeof(GroupedBrowserView),
                                           new PropertyMetadata(null));

        public GroupedBrowserView()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the named elements exist before handlers are
            // attached to them.
            SubsccribeToEvents();
            SetDoubleClickBinding();
        }

        public ICommand DoubleClickItemCommand
        {
            get => (ICommand)GetValue(DoubleClickItemCommandProperty);
            set => SetValue(DoubleClickItemCommandProperty, value);
        }

        public DataTemplate GroupedBrowserTopRightTemplate
        {
            get => (DataTemplate)GetValue(GroupedBrowserTopRightTemplateProperty);
            set => SetValue(GroupedBrowserTopRightTemplateProperty, value);
        }

        /// <summary>
        /// Set only from DataContextChanged, so it stays null until a DataContext implementing
        /// IGroupedBrowserViewModel arrives; the focus handlers use it without a check.
        /// </summary>
        internal IGroupedBrowserViewModel Model { get; set; }

        public void Dispose()
        {
            UnsubscribeFromEvents();
        }

        private void HandleBrowserGroupItemGridViewDoubleclick(object sender, MouseButtonEventArgs e)
        {
            if (DoubleClickItemCommand is null)
            {
                return;
            }

            var source = (DependencyObject)e.OriginalSource;

            // Walk up from the clicked element until a cell or a column header is reached, so
            // double-clicks on headers or empty grid space do not run the command.
            while (source is not null &&
                !(source is DataGridCell) &&
                !(source is DataGridColumnHeader))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            if (source is DataGridCell)
            {
                DoubleClickItemCommand.Execute(null);
            }
        }

        private void HandleSearchBoxGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            Model.HasKeyboardFocus = true;
        }

        private void HandleSearchBoxLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            Model.HasKeyboardFocus = false;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            // A DataContext of any other type sets Model to null.
            Model = DataContext as IGroupedBrowserViewModel;
        }

        private void SetDoubleClickBinding()
        {
            // The path resolves against the inherited DataContext, so the command follows view
            // model changes without further code.
            var binding = new Binding("ItemGridActionSelectedCommand")
            {
                Mode = BindingMode.OneWay
            };

            SetBinding(DoubleClickItemCommandProperty, binding);
        }

        private void SubsccribeToEvents()
        {
            SearchBox.GotFocus += HandleSearchBoxGotFocus;
            SearchBox.LostFocus += HandleSearchBoxLostFocus;
            DataContextChanged += OnDataContextChanged;

            BrowserGroupItemGridView.MouseDoubleClick += HandleBrowserGroupItemGridViewDoubleclick;
        }

        private void UnsubscribeFromEvents()
        {
            SearchBox.GotFocus -= HandleSearchBoxGotFocus;
            SearchBox.LostFocus -= HandleSearchBoxLostFocus;
            DataContextChanged -= OnDataContextChanged;
        }
    }
}
