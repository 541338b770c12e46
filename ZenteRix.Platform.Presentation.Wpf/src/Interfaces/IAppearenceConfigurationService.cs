using System;
using ActiproSoftware.Windows.Controls;
using ZenteRix.Platform.Presentation.Wpf.EventArguments;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces
{
    /// <summary>
    /// The appearance settings of the page tabs, and their changes.
    /// </summary>
    public interface IAppearenceConfigurationService
    {
        event EventHandler<TabOverflowEventArgs> TabOverflowChanged;

        event EventHandler<TabStripSideEventArgs> TabStripSideChanged;

        TabOverflowBehavior GetTabOverflowSetting();

        Side GetTabStripSideSetting();
    }
}
