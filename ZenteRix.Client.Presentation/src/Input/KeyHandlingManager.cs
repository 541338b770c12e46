using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Presentation.Input;

namespace ZenteRix.Client.Presentation.Input
{
    /// <summary>
    /// <see cref="IKeyHandlingServiceFactory"/> and <see cref="IInputCommandService"/>: the key table is built from the
    /// <see cref="IKeyInputCommandInfo"/>s that the host and the plug-ins register (each a command id and the keys that
    /// run it). It follows the keys pressed in every window of the program before the focused control sees them. A key
    /// is for the innermost view model, on the way from the focused element up to its window, that has a key handling
    /// service (by its instance identifier); the preview handlers of the view models on that way see it first (the
    /// focused element as sender), innermost first, and one that suppresses it hands it on to the control. Otherwise
    /// every handler registered for the key's commands runs (each checks the key's view model itself where it acts only
    /// for its own); a non-global handler only for keys pressed in the main window or a window it owns, a global one for
    /// keys pressed in any window. A key that ran a global handler or one of the view model it is for goes no further.
    /// </summary>
    public sealed class KeyHandlingManager : IKeyHandlingServiceFactory, IInputCommandService
    {
        private const string InstanceIdentifierPropertyName = "InstanceIdentifier";

        private readonly object sync = new object();
        private readonly Lazy<IEnumerable<IKeyInputCommandInfo>> keyInputCommandInfos;
        private readonly Dictionary<(Key Key, ModifierKeys Modifiers), List<Guid>> keyTable = new Dictionary<(Key, ModifierKeys), List<Guid>>();
        private readonly List<KeyHandlingService> services = new List<KeyHandlingService>();
        private bool isFollowingKeys;
        private bool isKeyTableRead;

        public KeyHandlingManager(Lazy<IEnumerable<IKeyInputCommandInfo>> keyInputCommandInfos)
        {
            this.keyInputCommandInfos = keyInputCommandInfos;
        }

        /// <summary>
        /// Adds the key, with the modifiers, to the keys that run the command.
        /// </summary>
        public void AddKeyBinding(Guid commandId, Key key, ModifierKeys modifiers)
        {
            lock (sync)
            {
                if (!keyTable.TryGetValue((key, modifiers), out var commandIds))
                {
                    keyTable[(key, modifiers)] = commandIds = new List<Guid>();
                }

                if (!commandIds.Contains(commandId))
                {
                    commandIds.Add(commandId);
                }
            }
        }

        public IKeyHandlingService Create(Guid viewModelId)
        {
            var service = new KeyHandlingService(viewModelId, Remove);
            lock (sync)
            {
                services.Add(service);
                if (isFollowingKeys)
                {
                    return service;
                }

                isFollowingKeys = true;
            }

            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler(HandlePreviewKeyDown));
            return service;
        }

        /// <summary>
        /// The key table holds the top-row digits; the keypad's digits run the same commands.
        /// </summary>
        public Key TranslateKey(Key key, ref ModifierKeys modifiers)
        {
            return key >= Key.NumPad0 && key <= Key.NumPad9 ? Key.D0 + (key - Key.NumPad0) : key;
        }

        /// <summary>
        /// Hands the key pressed on the element to the preview handlers and then to the handlers of its commands, as
        /// the class describes; true when the key goes no further.
        /// </summary>
        private bool HandleKey(object source, Key key, ModifierKeys modifiers, bool isFromMainWindow)
        {
            List<KeyHandlingService> current;
            lock (sync)
            {
                current = services.ToList();
            }

            var viewModelIds = GetViewModelIdsOnFocusPath(source as DependencyObject).Where(id => current.Any(s => s.ViewModelId == id)).ToList();

            var keyInputInfo = new KeyInputInfo(viewModelIds.FirstOrDefault(), key, modifiers);
            foreach (var viewModelId in viewModelIds)
            {
                foreach (var service in current.Where(s => s.ViewModelId == viewModelId))
                {
                    service.RaisePreviewKey(source, keyInputInfo);
                    if (keyInputInfo.IsSuppressed)
                    {
                        return false;
                    }
                }
            }

            var translatedModifiers = modifiers;
            var translatedKey = TranslateKey(key, ref translatedModifiers);
            var commandIds = GetCommandIds(translatedKey, translatedModifiers);

            var handled = false;
            foreach (var commandId in commandIds)
            {
                foreach (var service in current)
                {
                    handled |= service.RunCommand(commandId, keyInputInfo, isFromMainWindow);
                }
            }

            return handled;
        }

        /// <summary>
        /// The commands that the key runs; the registered key table entries are read at the first key.
        /// </summary>
        private List<Guid> GetCommandIds(Key key, ModifierKeys modifiers)
        {
            lock (sync)
            {
                isKeyTableRead = isKeyTableRead || ReadKeyTable();
                return keyTable.TryGetValue((key, modifiers), out var commandIds) ? commandIds.ToList() : new List<Guid>();
            }
        }

        private bool ReadKeyTable()
        {
            foreach (var commandInfo in keyInputCommandInfos.Value)
            {
                foreach (var (key, modifiers) in commandInfo.KeyBindings)
                {
                    AddKeyBinding(commandInfo.CommandId, key, modifiers);
                }
            }

            return true;
        }

        /// <summary>
        /// The instance identifiers of the view models (data contexts) from the element up to its window, innermost
        /// first, each once.
        /// </summary>
        private static List<Guid> GetViewModelIdsOnFocusPath(DependencyObject element)
        {
            var viewModelIds = new List<Guid>();
            for (var current = element; current != null; current = GetParent(current))
            {
                var dataContext = (current as FrameworkElement)?.DataContext ?? (current as FrameworkContentElement)?.DataContext;
                if (dataContext?.GetType().GetProperty(InstanceIdentifierPropertyName)?.GetValue(dataContext) is Guid viewModelId &&
                    !viewModelIds.Contains(viewModelId))
                {
                    viewModelIds.Add(viewModelId);
                }
            }

            return viewModelIds;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            return element is Visual ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
        }

        private static bool IsFromMainWindow(DependencyObject element)
        {
            var mainWindow = Application.Current?.MainWindow;
            for (var window = Window.GetWindow(element); window != null; window = window.Owner)
            {
                if (ReferenceEquals(window, mainWindow))
                {
                    return true;
                }
            }

            return false;
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            var source = e.OriginalSource as DependencyObject ?? sender as DependencyObject;
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (HandleKey(source, key, Keyboard.Modifiers, IsFromMainWindow(source)))
            {
                e.Handled = true;
            }
        }

        private void Remove(KeyHandlingService service)
        {
            lock (sync)
            {
                services.Remove(service);
            }
        }
    }
}
