/*
 * Declares a click entry point for parameters. Click takes the parameter identifiers and the mouse
 * state, and Clicked carries ParameterSelectionChangedEventArgs to subscribers.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications.EventArguments;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications.Interfaces
{
    internal interface IParameterInteractionManager
    {
        event EventHandler<ParameterSelectionChangedEventArgs> Clicked;

        void Click(IReadOnlyCollection<Guid> parameters, ParameterInteraction.MouseState mouseState);
    }
}
