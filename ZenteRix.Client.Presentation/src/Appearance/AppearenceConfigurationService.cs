using System;
using ActiproSoftware.Windows.Controls;
using ZenteRix.Api.Configuration;
using ZenteRix.Platform.Presentation.Wpf.EventArguments;
using ZenteRix.Platform.Presentation.Wpf.Interfaces;

namespace ZenteRix.Client.Presentation.Appearance
{
    /// <summary>
    /// <see cref="IAppearenceConfigurationService"/>: the page tabs' side and overflow behaviour, kept in the program's
    /// settings (tabs on top, scrolling, until set otherwise). Whenever the settings are saved, a setting that changed is
    /// announced.
    /// </summary>
    public sealed class AppearenceConfigurationService : IAppearenceConfigurationService
    {
        private const string Category = "Application";
        private const string SubCategory = "Appearance";
        private const string TabStripSideSetting = "TabStripSide";
        private const string TabOverflowSetting = "TabOverflowBehavior";

        private readonly IConfigurationService configurationService;
        private TabOverflowBehavior tabOverflowBehavior;
        private Side tabStripSide;

        public AppearenceConfigurationService(IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
            // The defaults are registered before the reads below, so a fresh configuration gives
            // Top and Scroll. They are stored as enum names.
            configurationService.RegisterDefaultValue(Category, SubCategory, TabStripSideSetting, Side.Top.ToString());
            configurationService.RegisterDefaultValue(Category, SubCategory, TabOverflowSetting, TabOverflowBehavior.Scroll.ToString());
            tabStripSide = Read(TabStripSideSetting, Side.Top);
            tabOverflowBehavior = Read(TabOverflowSetting, TabOverflowBehavior.Scroll);
            // Subscribed last, once both fields hold the read values the handler compares against.
            configurationService.ConfigurationSaved += HandleConfigurationSaved;
        }

        public event EventHandler<TabOverflowEventArgs> TabOverflowChanged;

        public event EventHandler<TabStripSideEventArgs> TabStripSideChanged;

        public TabOverflowBehavior GetTabOverflowSetting() => tabOverflowBehavior;

        public Side GetTabStripSideSetting() => tabStripSide;

        private void HandleConfigurationSaved(object sender, EventArgs e)
        {
            // The current value serves as the fallback, so a setting that goes missing or stops
            // parsing keeps its value and raises no event.
            var side = Read(TabStripSideSetting, tabStripSide);
            if (side != tabStripSide)
            {
                tabStripSide = side;
                // The field is updated first, so a handler that calls GetTabStripSideSetting sees
                // the new side.
                TabStripSideChanged?.Invoke(this, new TabStripSideEventArgs(side));
            }

            var overflow = Read(TabOverflowSetting, tabOverflowBehavior);
            if (overflow != tabOverflowBehavior)
            {
                tabOverflowBehavior = overflow;
                TabOverflowChanged?.Invoke(this, new TabOverflowEventArgs(overflow));
            }
        }

        /// <summary>
        /// The setting's value; <paramref name="fallback"/> when it is missing or names no value of the type.
        /// </summary>
        private T Read<T>(string name, T fallback) where T : struct, Enum
        {
            // Enum.TryParse is case-sensitive here and also accepts a number, such as "7", even
            // when no member has that value.
            return configurationService.TryGetStringValue(Category, SubCategory, name, out var text) && Enum.TryParse(text, out T value)
                ? value
                : fallback;
        }
    }
}
