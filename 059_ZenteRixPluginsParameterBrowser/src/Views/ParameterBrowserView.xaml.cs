using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.DataGrid;
using ZenteRix.Platform.Presentation.Wpf.Behaviors;

namespace ZenteRix.Plugins.ParameterBrowser.Views
{
    /// <summary>
    /// Interaction logic for ParameterBrowserView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal partial class ParameterBrowserView : UserControl
    {
        #region Constructors

        public ParameterBrowserView()
        {
            this.InitializeComponent();

            // Bindings are set after InitializeComponent and use the inherited DataContext, so
            // each property follows the view-model property of the same name.
            BindAddParametersCommand();
            BindClearFilterTextCommand();
            BindParameterGridHasFocus();
            BindSearchBoxHasFocus();
            BindIsParameterBrowserVisible();
            
            ParameterBrowserGridView.MouseDoubleClick += HandleGridMouseDoubleClick;
            
            // Focus handlers are hooked up through helper methods because the change callbacks
            // detach and reattach them while moving focus.
            SubscribeToGridFocusEvents();
            SubscribeToTextBoxFocusEvents();
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// Two-way bound to the view model; setting it to true moves keyboard focus onto the grid.
        /// </summary>
        public static readonly DependencyProperty ParameterGridHasFocusProperty =
        DependencyProperty.Register(nameof(ParameterGridHasFocus), typeof(bool), typeof(ParameterBrowserView), new PropertyMetadata(false, HandleParameterGridHasFocusChanged));
        /// <summary>
        /// Two-way bound to the view model; setting it to true focuses the search box and selects
        /// its text.
        /// </summary>
        public static readonly DependencyProperty SearchBoxHasFocusProperty =
            DependencyProperty.Register(nameof(SearchBoxHasFocus), typeof(bool), typeof(ParameterBrowserView), new PropertyMetadata(false, HandleSearchboxHasFocusChanged));

        public static readonly DependencyProperty AddParametersCommandProperty
            = DependencyProperty.Register(nameof(AddParametersCommand), typeof(ICommand), typeof(ParameterBrowserView), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty ClearFilterTextCommandProperty
            = DependencyProperty.Register(nameof(ClearFilterTextCommand), typeof(ICommand), typeof(ParameterBrowserView), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty IsParameterBrowserVisibleProperty =
            DependencyProperty.Register(nameof(IsParameterBrowserVisible), typeof(bool), typeof(ParameterBrowserView), new PropertyMetadata(false));

        #endregion Fields

        public ICommand AddParametersCommand
        {
            get => (ICommand)GetValue(AddParametersCommandProperty);
            set => SetValue(AddParametersCommandProperty, value);
        }

        public ICommand ClearFilterTextCommand
        {
            get => (ICommand)GetValue(ClearFilterTextCommandProperty);
            set => SetValue(ClearFilterTextCommandProperty, value);
        }
        public bool IsParameterBrowserVisible
        {
            get => (bool)GetValue(IsParameterBrowserVisibleProperty);
            set => SetValue(IsParameterBrowserVisibleProperty, value);
        }

        public bool ParameterGridHasFocus
        {
            get => (bool)GetValue(ParameterGridHasFocusProperty);
            set => SetValue(ParameterGridHasFocusProperty, value);
        }
        public bool SearchBoxHasFocus
        {
            get => (bool)GetValue(SearchBoxHasFocusProperty);
            set => SetValue(SearchBoxHasFocusProperty, value);
        }

        private void BindAddParametersCommand()
        {
            var binding = new Binding
            {
                Path = new PropertyPath(nameof(AddParametersCommand)),
                Mode = BindingMode.OneWay,
            };

            SetBinding(AddParametersCommandProperty, binding);
        }

        private void BindClearFilterTextCommand()
        {
            var binding = new Binding
            {
                Path = new PropertyPath(nameof(ClearFilterTextCommand)),
                Mode = BindingMode.OneWay,
            };

            SetBinding(ClearFilterTextCommandProperty, binding);
        }

        private void BindIsParameterBrowserVisible()
        {
            var binding = new Binding
            {
                Path = new PropertyPath(nameof(IsParameterBrowserVisible)),
                Mode = BindingMode.TwoWay,
            };

            SetBinding(IsParameterBrowserVisibleProperty, binding);
        }

        private void BindParameterGridHasFocus()
        {
            var binding = new Binding
            {
                Path = new PropertyPath(nameof(ParameterGridHasFocus)),
                Mode = BindingMode.TwoWay
            };

            SetBinding(ParameterGridHasFocusProperty, binding);
        }
        private void BindSearchBoxHasFocus()
        {
            var binding = new Binding
            {
                Path = new PropertyPath(nameof(SearchBoxHasFocus)),
                Mode = BindingMode.TwoWay
            };

            SetBinding(SearchBoxHasFocusProperty, binding);
        }
        /// <summary>
        /// Adds the selection only when the double click lands inside a cell; double clicks on a
        /// column header or outside any cell are ignored.
        /// </summary>
        private void HandleGridMouseDoubleClick(object sender, MouseButtonEventArgs eventArgs)
        {
            //This is a hack reverse engineered from code deep in the Actipro source. It ensures that only double clicks on cells, and not on the header row, will cause items to get added.
            //This behavior is needed for the default "row double click" behavior, but the Actipro DataGrid doesn't have a built-in way to handle CellDoubleClick.

            if (AddParametersCommand is null)
            {
                return;
            }

            DependencyObject source = (DependencyObject)eventArgs.OriginalSource;

            // Walks up the visual tree from the clicked element and stops at the first cell or
            // header, so a header is never mistaken for a cell further up.
            while (source is not null)
            {
                if (source is DataGridCell || source is DataGridColumnHeader)
                {
                    break;
                }

                source = VisualTreeHelper.GetParent(source);
            }

            if (source is DataGridCell)
            {
                AddParametersCommand.Execute(null);
            }
        }

        /// <summary>
        /// Pushes the visibility to the view model before the null check on the command, so the
        /// flag updates even when there is no clear command.
        /// </summary>
        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            //When visibility changes we need to update IsParameterBrowserVisible so
            //that the TextBox only picks up focus when it's visible.
            IsParameterBrowserVisible = (bool)eventArgs.NewValue;
            if (ClearFilterTextCommand is null)
            {
                return;
            }

            //When we're hidden, clear the filter text
            if ((bool)eventArgs.NewValue is false)
            {
                ClearFilterTextCommand.Execute(null);
            }
        }

        private static void HandleParameterGridHasFocusChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (sender is not ParameterBrowserView control)
            {
                return;
            }

            // By unsubscribing from ALL grid focus events before taking action, we can ensure we 
            // do not call ourself in some loop. This can happen if you rely solely on the 
            // {control.ParameterGridView.HasFocus (Event) -> ParameterGridHasFocus (Property)} binding and
            // only check NewValue in this handler. Here we need to manage the grid without needing to sync up
            // via the backing field.
            if ((bool)eventArgs.NewValue is false)
            {
                return;
            }

            // The grid's focus handlers would set ParameterGridHasFocus again while focus is moved
            // here; detaching them first keeps the callback from re-entering.
            control.UnsubscribeFromGridFocusEvents();
            control.PrepareParameterGridViewFocus();
            // Focus is cleared first so moving it to the grid raises fresh focus events even if
            // focus was already somewhere inside.
            Keyboard.ClearFocus();
            Keyboard.Focus(control.ParameterBrowserGridView);
            control.SubscribeToGridFocusEvents();
        }

        private void HandleSearchBoxGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            SearchBoxHasFocus = true;
        }

        private static void HandleSearchboxHasFocusChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (sender is not ParameterBrowserView control)
            {
                return;
            }

            // By unsubscribing from ALL textbox focus events before taking action, we can ensure we 
            // do not call ourself in some loop. This can happen if you rely solely on the 
            // {control.SearchBox.HasFocus (Event) -> SearchBoxHasFocus (Property)} binding and
            // only check NewValue in this handler. Here we need to manage the grid without needing to sync up
            // via the backing field.

            if ((bool)eventArgs.NewValue is false)
            {
                return;
            }

            // Detached for the same reason as the grid handlers, so GotFocus does not set
            // SearchBoxHasFocus again while focus is being moved.
            control.UnsubscribeFromTextBoxFocusEvents();
            Keyboard.ClearFocus();
            Keyboard.Focus(control.SearchBox);
            // Selects the existing filter text so the user's next keystrokes replace it.
            control.SearchBox.SelectAll();
            control.SubscribeToTextBoxFocusEvents();
        }

        private void HandleSearchBoxLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            SearchBoxHasFocus = false;
        }
        /// <summary>
        /// Matches the column by comparing the header content with the menu item header, so both
        /// must carry the same content; if nothing matches, nothing changes.
        /// </summary>
        private void MenuItemChecked(object sender, RoutedEventArgs e)
        {
            if (sender is not MenuItem menuItem)
            {
                return;
            }

            //Find the corresponding grid column
            if (ParameterBrowserGridView.Columns
                                       .FirstOrDefault(a => a.Header is not null && a.Header.Equals(menuItem.Header)) is not { } column)
            {
                return;
            }

            //Show or hide it
            column.Visibility = menuItem.IsChecked ? Visibility.Visible : Visibility.Collapsed;
        }

        //Gives focus to the datagrid on arrow key down or gridview focus set
        private void ParameterBrowserGridViewOnGotFocus(object sender, RoutedEventArgs e)
        {
            PrepareParameterGridViewFocus();
            ParameterGridHasFocus = true;
        }

        private void ParameterBrowserGridViewOnLostFocus(object sender, RoutedEventArgs e)
        {
            ParameterGridHasFocus = false;
        }

        /// <summary>
        /// Selects the first row when nothing is selected, so arrow keys start from a row; an empty
        /// grid is left with no selection.
        /// </summary>
        private void PrepareParameterGridViewFocus()
        {
            if (ParameterBrowserGridView.SelectedItem is null
                && ParameterBrowserGridView.HasItems)
            {
                ParameterBrowserGridView.SelectedItem = ParameterBrowserGridView.Items[0];
            }

            Keyboard.Focus(ParameterBrowserGridView);
        }

        private void SubscribeToGridFocusEvents()
        {
            ParameterBrowserGridView.GotFocus += ParameterBrowserGridViewOnGotFocus;
            ParameterBrowserGridView.LostFocus += ParameterBrowserGridViewOnLostFocus;
        }

        private void SubscribeToTextBoxFocusEvents()
        {
            this.SearchBox.GotFocus += HandleSearchBoxGotFocus;
            this.SearchBox.LostFocus += HandleSearchBoxLostFocus;
        }

        private void UnsubscribeFromGridFocusEvents()
        {
            ParameterBrowserGridView.GotFocus -= ParameterBrowserGridViewOnGotFocus;
            ParameterBrowserGridView.LostFocus -= ParameterBrowserGridViewOnLostFocus;
        }

        private void UnsubscribeFromTextBoxFocusEvents()
        {
            this.SearchBox.GotFocus -= HandleSearchBoxGotFocus;
            this.SearchBox.LostFocus -= HandleSearchBoxLostFocus;
        }
    }
}
