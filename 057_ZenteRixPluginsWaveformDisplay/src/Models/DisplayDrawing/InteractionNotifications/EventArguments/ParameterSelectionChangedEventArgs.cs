/*
 * Carries a parameter click to subscribers: the ids of the selected parameters and the mouse
 * action that produced it. Both values are stored exactly as they are passed in.
 */
using System;
using System.Collections.Generic;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.InteractionNotifications.EventArguments
{
    internal sealed class ParameterSelectionChangedEventArgs : EventArgs
    {
        public ParameterSelectionChangedEventArgs(IReadOnlyCollection<Guid> selectedParameters, ParameterInteraction.MouseState mouseState)
        {
            SelectedParameters = selectedParameters;
            MouseState = mouseState;
        }

        public ParameterInteraction.MouseState MouseState { get; }

        public IReadOnlyCollection<Guid> SelectedParameters { get; }
    }
}
