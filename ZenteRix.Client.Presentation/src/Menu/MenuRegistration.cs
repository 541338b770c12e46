using System;
using System.Windows.Input;

namespace ZenteRix.Client.Presentation.Menu
{
    /// <summary>
    /// A main menu item as registered.
    /// </summary>
    internal sealed class MenuRegistration
    {
        public MenuRegistration(Guid identifier, ICommand command, object commandParameter, string inputGestureText, bool isEnabled,
            bool isCheckable, int order, string[] path)
        {
            Identifier = identifier;
            Command = command;
            CommandParameter = commandParameter;
            InputGestureText = inputGestureText;
            IsEnabled = isEnabled;
            IsCheckable = isCheckable;
            Order = order;
            // The caller's array is kept as given. SetIsEnabled and SetIsChecked match against it
            // element by element.
            Path = path;
        }

        public Guid Identifier { get; }

        public ICommand Command { get; }

        public object CommandParameter { get; }

        public string InputGestureText { get; }

        /// <summary>
        /// Settable so SetIsEnabled and SetIsChecked survive later rebuilds. The other values are
        /// fixed at registration.
        /// </summary>
        public bool IsEnabled { get; set; }

        public bool IsCheckable { get; }

        /// <summary>
        /// Not taken by the constructor, so every registration starts unchecked.
        /// </summary>
        public bool IsChecked { get; set; }

        public int Order { get; }

        public string[] Path { get; }
    }
}
