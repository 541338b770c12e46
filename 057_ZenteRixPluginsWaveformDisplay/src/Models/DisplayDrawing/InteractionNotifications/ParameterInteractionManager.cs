/*
 * Turns a parameter click into a Clicked event. Click wraps the selected ids and the mouse action
 * in event arguments and raises them synchronously on the caller's thread. It does nothing when no
 * handler is attached.
 */
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications.EventArguments;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications.Interfaces;
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications
{
    internal sealed class ParameterInteractionManager : IParameterInteractionManager
    {
        public event EventHandler<ParameterSelectionChangedEventArgs> Clicked;

        public void Click(IReadOnlyCollection<Guid> selectedParametersIds, ParameterInteraction.MouseState mouseState)
        {
            Clicked?.Invoke(this, new ParameterSelectionChangedEventArgs(selectedParametersIds, mouseState));
        }
    }
}
