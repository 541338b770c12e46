/*
 * Holds an event-marker tooltip's data list, visibility and on-screen rectangle, and raises one
 * event per property so listeners can react when it changes. Each setter stores the value in its
 * backing field before calling its private raiser, which reads the property back, so handlers
 * receive the value just stored. Visibility and position raise nothing when the new value equals
 * the old one. Assigning Data raises DataChanged on every call, even with the same list or null.
 */
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.EventArguments;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip
{
    internal sealed class EventMarkerTooltipManager : IEventMarkerTooltipManager
    {
        private IList<EventTooltipData> data;
        private bool isVisible;
        private Rect position;

        public event EventHandler<EventMarkerDataChangedEventArgs> DataChanged;
        public event EventHandler<EventMarkerPositionChangedEventArgs> PositionChanged;
        public event EventHandler<EventMarkerVisibilityChangedEventArgs> VisibilityChanged;

        public IList<EventTooltipData> Data
        {
            get => data;
            set
            {
                data = value;
                OnDataChanged();
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                if (isVisible == value)
                {
                    return;
                }

                isVisible = value;
                OnVisibilityChanged();
            }
        }

        public Rect Position
        {
            get => position;
            set
            {
                // Rect equality compares X, Y, Width and Height, so a rectangle with identical
                // values raises no PositionChanged.
                if (position == value)
                {
                    return;
                }

                position = value;
                OnPositionChanged();
            }
        }

        private void OnDataChanged()
        {
            DataChanged?.Invoke(this, new EventMarkerDataChangedEventArgs(Data));
        }

        private void OnPositionChanged()
        {
            PositionChanged?.Invoke(this, new EventMarkerPositionChangedEventArgs(Position));
        }

        private void OnVisibilityChanged()
        {
            VisibilityChanged?.Invoke(this, new EventMarkerVisibilityChangedEventArgs(IsVisible));
        }
    }
}
