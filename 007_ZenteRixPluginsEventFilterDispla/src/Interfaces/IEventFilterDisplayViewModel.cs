/*
 * Exposes to the event filter display window the active display's filter, whether one exists and
 * its title, plus the global filter.
 */
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.EventFilterDisplay.Interfaces
{
    internal interface IEventFilterDisplayViewModel : IWindowLayout
    {
        IEventFilterViewModel ActiveDisplayEventFilterViewModel { get; }

        bool ActiveDisplayHasEventFilter { get; }

        string ActiveDisplayTitle { get; }

        IEventFilterViewModel GlobalEventFilterViewModel { get; }
    }
}
