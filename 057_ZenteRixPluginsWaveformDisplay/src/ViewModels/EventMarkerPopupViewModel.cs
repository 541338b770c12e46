/*
 * Drives a hover popup for event markers, opening it at once and closing it only after a 400 ms
 * delay while the pointer is away from both the marker and the popup. The WantToOpen setter either
 * opens the popup or starts and stops the delay timer. The mouse enter and leave commands keep the
 * isMouseOverToolTip flag current and pause or restart the same timer. The timer tick closes the
 * popup only when that flag is false. Clicking the popup shows mask options. Choosing mask groups
 * the selected events' ids by event group, sends them on the signal bus, and then runs the same
 * path as a mouse leave.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models.DisplayDrawing.EventMarkerToolTip;
using ZenteRix.Plugins.WaveformDisplay.Signals;
using System.Windows.Threading;
using System.Windows.Input;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal sealed class EventMarkerPopupViewModel : ViewModelBase, IEventMarkerPopupViewModel
    {
        /// <summary>
        /// One-shot close delay: once started, it ticks after 400 ms and the tick stops it again.
        /// Mouse entry and a renewed WantToOpen stop it, so it only fires if the pointer stays away
        /// for the whole interval.
        /// </summary>
        private readonly DispatcherTimer timerEventMarkerMouseHover;
        private readonly ISignalBus signalBus;
        private IList<EventTooltipData> data;
        /// <summary>
        /// Set by the mouse enter and leave commands; the timer tick reads it so a popup under the
        /// pointer is never closed.
        /// </summary>
        private bool isMouseOverToolTip;
        private bool isOpen;
        private bool maskOptionsVisible;
        private Rect placementRectangle;
        private bool wantToOpen;

        public EventMarkerPopupViewModel(ISignalBus signalBus)
        {
            this.signalBus = signalBus;


            timerEventMarkerMouseHover = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
            timerEventMarkerMouseHover.Tick += HandleTimerEventMarkerMouseHoverTick;

            this.MouseEnterCommand = new DelegateCommand(ExecuteMouseEnter);
            this.MouseLeaveCommand = new DelegateCommand(ExecuteMouseLeave);
            this.PopupSelectedCommand = new DelegateCommand(ExecutePopupSelected);
            this.MaskSelectedCommand = new DelegateCommand(ExecuteMaskSelected);
        }

        public IList<EventTooltipData> Data
        {
            get { return data; }

            set
            {
                data = value;
                NotifyPropertyChanged(nameof(Data));
            }
        }

        public bool IsOpen
        {
            get { return isOpen; }

            set
            {
                if (isOpen == value)
                {
                    return;
                }

                isOpen = value;
                NotifyPropertyChanged(nameof(IsOpen));
            }
        }

        public bool MaskOptionsVisible
        {
            get { return maskOptionsVisible; }

            set
            {
                maskOptionsVisible = value;
                NotifyPropertyChanged(nameof(MaskOptionsVisible));
            }
        }

        public ICommand MaskSelectedCommand { get; }

        public ICommand MouseEnterCommand { get; }

        public ICommand MouseLeaveCommand { get; }

        public Rect PlacementRectangle
        {
            get { return placementRectangle; }

            set
            {
                if (placementRectangle == value)
                {
                    return;
                }

                placementRectangle = value;
                NotifyPropertyChanged(nameof(PlacementRectangle));
            }
        }

        public ICommand PopupSelectedCommand { get; }


        /// <summary>
        /// Set from outside when the pointer reaches or leaves a marker. The field is updated
        /// before HandleOpenToolTip runs so that method sees the new value. The equality check
        /// stops a repeated assignment from restarting the timer.
        /// </summary>
        public bool WantToOpen
        {
            get { return wantToOpen; }

            set
            {
                if (wantToOpen == value)
                {
                    return;
                }

                wantToOpen = value;

                HandleOpenToolTip();

                NotifyPropertyChanged(nameof(WantToOpen));
            }
        }

        /// <summary>
        /// The popup is closed first; after the tick is unhooked, a timer that is still running can
        /// no longer change IsOpen.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            IsOpen = false;

            UnsubscribeFromEvents();

            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// The result is wrapped read-only before sending so receivers cannot change it. The
        /// trailing mouse-leave hides the mask options and starts the close delay, so the popup
        /// fades out as if the pointer had left.
        /// </summary>
        private void ExecuteMaskSelected()
        {
            Dictionary<string, ISet<string>> temp = new Dictionary<string, ISet<string>>();
            PopulateSelectedEventItems(temp);

            signalBus.Send(new SelectedEventsMasked(new ReadOnlyDictionary<string, ISet<string>>(temp)));

            ExecuteMouseLeave();
        }

        private void ExecuteMouseEnter()
        {
            isMouseOverToolTip = true;
            timerEventMarkerMouseHover.Stop();
        }

        /// <summary>
        /// Leaving does not close the popup at once. It starts the 400 ms delay, and re-entering
        /// within it stops the timer.
        /// </summary>
        private void ExecuteMouseLeave()
        {
            isMouseOverToolTip = false;
            timerEventMarkerMouseHover.Start();

            MaskOptionsVisible = false;
        }

        private void ExecutePopupSelected()
        {
            MaskOptionsVisible = true;
        }

        /// <summary>
        /// Example: the pointer moves from a marker onto the popup. WantToOpen becomes false while
        /// IsOpen is true, so the timer starts. MouseEnter then stops it within 400 ms and the
        /// popup stays. When WantToOpen is false and IsOpen is false, nothing happens.
        /// </summary>
        private void HandleOpenToolTip()
        {
            // Opening
            if (WantToOpen && !IsOpen)
            {
                IsOpen = true;
            }
            // Keep open, do not hide
            else if (WantToOpen && IsOpen)
            {
                timerEventMarkerMouseHover.Stop();
            }
            // Close due to mouse moved off the toolip
            else if (!WantToOpen && IsOpen)
            {
                timerEventMarkerMouseHover.Start();
            }
        }

        private void HandleTimerEventMarkerMouseHoverTick(object sender, EventArgs e)
        {
            // When the pointer is over the popup, the tick changes nothing and the timer keeps
            // running.
            if (!isMouseOverToolTip) { IsOpen = false; timerEventMarkerMouseHover.Stop(); }
        }

        /// <summary>
        /// Data must be set before masking, because Enumerable.Where throws on a null source.
        /// Example: selected events (g1,a), (g1,b), (g2,a) and (g1,a) again give {g1:{a,b},
        /// g2:{a}}. The HashSet collapses a repeated id within a group.
        /// </summary>
        private void PopulateSelectedEventItems(IDictionary<string, ISet<string>> result)
        {
            foreach (EventTooltipData eventData in this.Data.Where(eventData => eventData.IsSelected))
            {
                if (result.ContainsKey(eventData.EventGroup))
                {
                    result[eventData.EventGroup].Add(eventData.EventId);
                }
                else
                {
                    result.Add(eventData.EventGroup, new HashSet<string> { eventData.EventId });
                }
            }
        }

        private void UnsubscribeFromEvents()
        {
            timerEventMarkerMouseHover.Tick -= HandleTimerEventMarkerMouseHoverTick;
        }
    }
}
