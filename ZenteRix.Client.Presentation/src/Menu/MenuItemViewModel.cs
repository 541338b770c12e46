using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Presentation.Menu;

namespace ZenteRix.Client.Presentation.Menu
{
    /// <summary>
    /// A menu item for binding to a WPF MenuItem (IsSubmenuOpen two-way, so that opening the sub-menu
    /// raises <see cref="SubMenuOpened"/>).
    /// </summary>
    public sealed class MenuItemViewModel : IContextMenuItemViewModel
    {
        private readonly ObservableCollection<IMenuItemViewModel> menuItems = new ObservableCollection<IMenuItemViewModel>();
        private string name;
        private bool isChecked;
        private bool isEnabled;
        private bool isSubmenuOpen;
        /// <summary>
        /// A Visibility rather than a bool, despite the name.
        /// </summary>
        private Visibility isVisible = Visibility.Visible;

        public MenuItemViewModel(string name, string inputGestureText, bool isCheckable, bool isChecked, bool isEnabled,
            ICommand command, object commandParameter, ImageSource icon, bool isSeparator)
        {
            this.name = name;
            InputGestureText = inputGestureText;
            // Command, parameter at creation, icon, gesture text, checkability and separator flag
            // are fixed here. Only Name, IsChecked, IsEnabled, IsVisible and IsSubmenuOpen raise
            // PropertyChanged.
            IsCheckable = isCheckable;
            this.isChecked = isChecked;
            this.isEnabled = isEnabled;
            Command = command;
            CommandParameter = commandParameter;
            Icon = icon;
            IsSeparator = isSeparator;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler SubMenuOpened;

        public string Name
        {
            get => name;
            set => Set(ref name, value);
        }

        public ICommand Command { get; }

        /// <summary>
        /// CommandParameter and Index can be set, but they raise no PropertyChanged, so bound views
        /// don't see the change.
        /// </summary>
        public object CommandParameter { get; set; }

        public ImageSource Icon { get; }

        public string InputGestureText { get; }

        public bool IsCheckable { get; }

        public bool IsChecked
        {
            get => isChecked;
            set => Set(ref isChecked, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => Set(ref isEnabled, value);
        }

        public int Index { get; set; }

        public Visibility IsVisible
        {
            get => isVisible;
            set => Set(ref isVisible, value);
        }

        public bool IsSeparator { get; }

        public bool IsSubmenuOpen
        {
            get => isSubmenuOpen;
            set
            {
                // Raised only on a change from closed to open. Setting open while already open, or
                // closing, raises nothing.
                if (Set(ref isSubmenuOpen, value) && value)
                {
                    SubMenuOpened?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The live collection is handed out, so items added through it or through AddSubMenu both
        /// reach bound views.
        /// </summary>
        public IList<IMenuItemViewModel> MenuItems => menuItems;

        public void AddSubMenu(IMenuItemViewModel menuItem)
        {
            menuItems.Add(menuItem);
        }

        public void ClearSubMenus()
        {
            menuItems.Clear();
        }

        private bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // An equal value changes nothing and returns false. IsSubmenuOpen relies on this to
            // tell a real opening from a repeat.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
