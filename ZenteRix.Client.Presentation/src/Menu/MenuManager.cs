using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Autofac;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Platform.Presentation.Wpf.Properties;

namespace ZenteRix.Client.Presentation.Menu
{
    /// <summary>
    /// The main menu: <see cref="IMenuRegistry"/> collects the items by path and <see cref="IMenuManager"/>
    /// serves the menu rebuilt from them after each change. A parent named on a path but not registered
    /// itself is created with no command; siblings are ordered by their order, then by registration.
    /// </summary>
    public sealed class MenuManager : IMenuRegistry, IMenuManager
    {
        /// <summary>
        /// Guards registrations and menuItems. Events are raised outside it.
        /// </summary>
        private readonly object sync = new object();
        private readonly List<MenuRegistration> registrations = new List<MenuRegistration>();
        /// <summary>
        /// Replaced by a new list on each rebuild, never changed in place. A list already read from
        /// MenuItems keeps the old items.
        /// </summary>
        private IReadOnlyList<IMenuItemViewModel> menuItems = Array.Empty<IMenuItemViewModel>();
        private readonly ILifetimeScope lifetimeScope;

        public MenuManager(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
        }

        public event EventHandler MenuUpdated;

        public IReadOnlyList<IMenuItemViewModel> MenuItems
        {
            get
            {
                lock (sync)
                {
                    return menuItems;
                }
            }
        }

        public void Register(Guid identifier, ICommand command, int order, params string[] path)
        {
            Register(identifier, command, null, null, true, false, order, path);
        }

        public void Register<TCommand>(Guid identifier, int order, params string[] path) where TCommand : ICommand
        {
            Register<TCommand>(identifier, null, order, path);
        }

        public void Register<TCommand>(Guid identifier, string inputGestureText, int order, params string[] path) where TCommand : ICommand
        {
            // The command type is registered in a new child scope, so it resolves even when the
            // parent container doesn't register it.
            var commandScope = lifetimeScope.BeginLifetimeScope(b => b.RegisterType<TCommand>());
            Register(identifier, commandScope.Resolve<TCommand>(), inputGestureText, true, false, order, path);
        }

        public void Register(Guid identifier, ICommand command, string inputGestureText, bool isEnabled, bool isCheckable, int order,
            params string[] path)
        {
            Register(identifier, command, null, inputGestureText, isEnabled, isCheckable, order, path);
        }

        public void Register<TCommand>(Guid identifier, string inputGestureText, bool isEnabled, bool isCheckable, int order, params string[] path)
            where TCommand : ICommand
        {
            var commandScope = lifetimeScope.BeginLifetimeScope(b => b.RegisterType<TCommand>());
            Register(identifier, commandScope.Resolve<TCommand>(), inputGestureText, isEnabled, isCheckable, order, path);
        }

        public void Register(Guid identifier, ICommand command, object commandParameter, string inputGestureText, bool isEnabled,
            bool isCheckable, int order, params string[] path)
        {
            // A null or empty path throws before anything is registered or rebuilt.
            if (path == null || path.Length == 0)
            {
                throw new ArgumentException("A menu item needs a path.", nameof(path));
            }

            lock (sync)
            {
                // Duplicate identifiers are accepted. Unregister removes every registration with
                // the identifier.
                registrations.Add(new MenuRegistration(identifier, command, commandParameter, inputGestureText, isEnabled, isCheckable, order,
                    path));
                Rebuild();
            }

            // Raised after the lock is released and the rebuild is done, so handlers see the new
            // menu.
            MenuUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void Unregister(Guid identifier)
        {
            lock (sync)
            {
                // An unknown identifier removes nothing, but the menu is still rebuilt and
                // MenuUpdated still raised.
                registrations.RemoveAll(r => r.Identifier == identifier);
                Rebuild();
            }

            MenuUpdated?.Invoke(this, EventArgs.Empty);
        }

        public void SetIsEnabled(bool isEnabled, params string[] path)
        {
            lock (sync)
            {
                // The registration keeps the state, so that later rebuilds of the menu keep it too.
                foreach (var registration in registrations.Where(r => r.Path.SequenceEqual(path)))
                {
                    registration.IsEnabled = isEnabled;
                }
            }

            // The built item is updated too, so the change shows without a rebuild. No item is
            // found when the path leads through a separator.
            var item = FindMenuItemFromPath(path);
            if (item != null)
            {
                item.IsEnabled = isEnabled;
            }
        }

        public void SetIsChecked(bool isChecked, params string[] path)
        {
            lock (sync)
            {
                // As with SetIsEnabled, the registration keeps the state for later rebuilds.
                foreach (var registration in registrations.Where(r => r.Path.SequenceEqual(path)))
                {
                    registration.IsChecked = isChecked;
                }
            }

            var item = FindMenuItemFromPath(path);
            if (item != null)
            {
                item.IsChecked = isChecked;
            }
        }

        public IMenuItemViewModel FindMenuItemFromPath(params string[] path)
        {
            // Reading through the property takes the lock only to get the list. The walk runs on
            // that snapshot. An empty path returns null.
            IEnumerable<IMenuItemViewModel> level = MenuItems;
            IMenuItemViewModel found = null;
            foreach (var name in path)
            {
                // The first non-separator sibling with the name is taken. Separators never match a
                // name.
                found = level.FirstOrDefault(m => !m.IsSeparator && m.Name == name);
                if (found == null)
                {
                    return null;
                }

                level = found.MenuItems;
            }

            return found;
        }

        private void Rebuild()
        {
            var root = new Node(null);
            // Registrations are walked in registration order. The index becomes the node's
            // Sequence, which breaks ties between equal orders.
            for (var index = 0; index < registrations.Count; index++)
            {
                var registration = registrations[index];
                var node = root;
                for (var depth = 0; depth < registration.Path.Length; depth++)
                {
                    var name = registration.Path[depth];
                    var isLeaf = depth == registration.Path.Length - 1;
                    // Only a leaf named as the separator resource is a separator. Each one gets
                    // its own node rather than merging with an earlier one of that name.
                    var isSeparator = isLeaf && name == PresentationResources.MenuSeparator;
                    // Other names merge with an existing sibling of that name. Two registrations
                    // with the same path share one node.
                    var child = isSeparator ? null : node.Children.FirstOrDefault(c => c.Name == name);
                    if (child == null)
                    {
                        // A node's Sequence comes from the first registration that creates it. A
                        // parent created on a path takes that registration's index.
                        child = new Node(name) { Sequence = index, IsSeparator = isSeparator };
                        node.Children.Add(child);
                    }

                    if (isLeaf)
                    {
                        // For a shared node, the later registration replaces the earlier one, so
                        // its command and order win.
                        child.Registration = registration;
                    }

                    node = child;
                }
            }

            menuItems = Build(root);
        }

        private static IReadOnlyList<IMenuItemViewModel> Build(Node node)
        {
            return node.Children
                .OrderBy(c => c.Registration?.Order ?? int.MaxValue)
                .ThenBy(c => c.Sequence)
                .Select(c =>
                {
                    var r = c.Registration;
                    // A node with no registration is enabled, unchecked, not checkable and has no
                    // command. Built items never have an icon.
                    var item = new MenuItemViewModel(c.Name, r?.InputGestureText, r?.IsCheckable ?? false, r?.IsChecked ?? false, r?.IsEnabled ?? true,
                        r?.Command, r?.CommandParameter, null, c.IsSeparator);
                    foreach (var child in Build(c))
                    {
                        item.AddSubMenu(child);
                    }

                    return (IMenuItemViewModel)item;
                })
                .ToList();
        }

        private sealed class Node
        {
            public Node(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public int Sequence { get; set; }

            public bool IsSeparator { get; set; }

            public MenuRegistration Registration { get; set; }

            public List<Node> Children { get; } = new List<Node>();
        }
    }
}
