using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Client.Presentation.Windows
{
    /// <summary>
    /// Keeps window layouts in the configuration service: the window's settings name as category, sub-category
    /// "Layout" (where the plug-ins register their windows' default sizes), and the values Height, Left, Top, Width
    /// and WindowState. The layout of
    /// every registered window still alive is written when the program shuts down (or when
    /// <see cref="SaveLayout"/> / <see cref="SaveAll"/> is called).
    /// </summary>
    public sealed class WindowLayoutSerializer : IWindowLayoutSerializer
    {
        private const string SubCategory = "Layout";

        private readonly IConfigurationService configurationService;
        private readonly ConditionalWeakTable<IWindowLayout, string> names = new();
        private readonly List<WeakReference<IWindowLayout>> windows = new();
        private readonly object gate = new();

        public WindowLayoutSerializer(IConfigurationService configurationService)
        {
            this.configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
        }

        /// <summary>
        /// As above; the layouts of the windows still open are written and saved when the program shuts down.
        /// </summary>
        public WindowLayoutSerializer(IConfigurationService configurationService, IShutdownProcessRegistry shutdownProcessRegistry)
            : this(configurationService)
        {
            shutdownProcessRegistry?.Register(Guid.NewGuid(), () => SaveAll(true));
        }

        public void RegisterWindow(IWindowLayout window, string settingsName)
        {
            ArgumentNullException.ThrowIfNull(window);
            if (string.IsNullOrWhiteSpace(settingsName))
            {
                throw new ArgumentException("A settings name is needed.", nameof(settingsName));
            }

            lock (gate)
            {
                names.AddOrUpdate(window, settingsName);
                windows.RemoveAll(w => !w.TryGetTarget(out var alive) || ReferenceEquals(alive, window));
                windows.Add(new WeakReference<IWindowLayout>(window));
            }
        }

        public void LoadLayout(IWindowLayout window)
        {
            if (!TryGetName(window, out var name))
            {
                return;
            }

            var left = Read(name, nameof(IWindowLayout.Left));
            var top = Read(name, nameof(IWindowLayout.Top));
            var width = Read(name, nameof(IWindowLayout.Width));
            var height = Read(name, nameof(IWindowLayout.Height));

            // A kept size must be positive; a kept position is only used together with a usable size.
            if (width is > 0 && height is > 0)
            {
                window.Width = width.Value;
                window.Height = height.Value;
                if (left.HasValue && top.HasValue && !double.IsNaN(left.Value) && !double.IsNaN(top.Value))
                {
                    window.Left = left.Value;
                    window.Top = top.Value;
                }
            }

            if (configurationService.TryGetStringValue(name, SubCategory, nameof(IWindowLayout.WindowState), out var state) &&
                Enum.TryParse<WindowState>(state, out var windowState) && windowState != WindowState.Minimized)
            {
                window.WindowState = windowState;
            }
        }

        public void SaveLayout(IWindowLayout window, bool saveChanges = false)
        {
            if (!TryGetName(window, out var name))
            {
                return;
            }

            var state = window.WindowState == WindowState.Minimized ? WindowState.Normal : window.WindowState;
            configurationService.WriteValue(name, SubCategory, nameof(IWindowLayout.Left), window.Left);
            configurationService.WriteValue(name, SubCategory, nameof(IWindowLayout.Top), window.Top);
            configurationService.WriteValue(name, SubCategory, nameof(IWindowLayout.Width), window.Width);
            configurationService.WriteValue(name, SubCategory, nameof(IWindowLayout.Height), window.Height);
            configurationService.WriteValue(name, SubCategory, nameof(IWindowLayout.WindowState), state.ToString(), saveChanges);
        }

        /// <summary>
        /// Writes every registered window that is still alive (the host calls this before saving the settings).
        /// </summary>
        public void SaveAll(bool saveChanges = false)
        {
            List<IWindowLayout> alive;
            lock (gate)
            {
                windows.RemoveAll(w => !w.TryGetTarget(out _));
                alive = new List<IWindowLayout>();
                foreach (var reference in windows)
                {
                    if (reference.TryGetTarget(out var window))
                    {
                        alive.Add(window);
                    }
                }
            }

            foreach (var window in alive)
            {
                SaveLayout(window);
            }

            if (saveChanges)
            {
                configurationService.SaveChanges();
            }
        }

        private bool TryGetName(IWindowLayout window, out string name)
        {
            name = null;
            if (window == null)
            {
                return false;
            }

            lock (gate)
            {
                return names.TryGetValue(window, out name);
            }
        }

        private double? Read(string name, string value)
        {
            if (configurationService.TryGetDoubleValue(name, SubCategory, value, out var number))
            {
                return number;
            }

            return configurationService.TryGetStringValue(name, SubCategory, value, out var text) &&
                   double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                ? number
                : null;
        }
    }
}
