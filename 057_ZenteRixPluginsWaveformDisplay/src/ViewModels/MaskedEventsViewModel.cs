/*
 * Tracks which masked events the user ticks in a dialog, grouped by event group, and sends them
 * together as one signal when the user asks to unmask them. The constructor first registers
 * default window sizes, then registers the window with the layout serializer and loads its layout,
 * and only then creates the commands. ShowMaskedEventsWindow creates the view, clears earlier
 * selections and binds this instance as its data context. The item-selected command adds or
 * removes the selected event's id under its group, and the unmask command sends the pending
 * selections and closes the window. The position, size and state properties raise change
 * notifications only when their value actually changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.WaveformDisplay.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Plugins.WaveformDisplay.Signals;
using ZenteRix.Plugins.WaveformDisplay.ViewModels;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
    internal class MaskedEventsViewModel : ViewModelBase,IMaskedEventsViewModel,INotifyPropertyChanged,IWindowLayout
    {
        #region Fields

        private readonly IConfigurationService configurationService;
        private readonly ISignalBus signalBus;

        private readonly IViewFactory viewFactory;
        private readonly IWindowLayoutSerializer windowLayoutSerializer;

        /// <summary>
        /// Pending selections, keyed by event group, each holding the ids of the ticked events in
        /// that group. A group whose set becomes empty is removed, so no empty group is ever sent.
        /// </summary>
        private readonly ConcurrentDictionary<string, ISet<string>> itemsToUnMask = new ConcurrentDictionary<string, ISet<string>>();

        private double height;

        private double left;
        private IList<MaskedEventData> maskedEventData = new List<MaskedEventData>();
        private double top;

        private double width;

        private IMaskedEventsWindow window;
        private WindowState windowState;

        #endregion

        #region Constructor

        public MaskedEventsViewModel(IViewFactory viewFactory, IConfigurationService configurationService, IWindowLayoutSerializer windowLayoutSerializer,
            ISignalBus signalBus)
        {
            this.viewFactory = viewFactory;
            this.configurationService = configurationService;
            this.windowLayoutSerializer = windowLayoutSerializer;
            this.signalBus = signalBus;
            // Defaults are registered before InitialiseLayout loads the layout.
            SetDefaultValues();
            InitialiseLayout();
            UnMaskSelectedCommand = new DelegateCommand(ExecuteUnMaskSelectedEvents);
            ItemSelectedCommand = new DelegateCommand<bool>(ExecuteItemSelected);
            CloseWindowCommand = new DelegateCommand(ExecuteCloseWindow);
        }

        #endregion

        #region Properties

        public ICommand CloseWindowCommand { get; set; }

        public double Height
        {
            get => height;
            set
            {
                // A double compared with Equals treats NaN as equal to NaN, so setting NaN twice
                // raises only one notification.
                if (height.Equals(value)) return;

                height = value;
                NotifyPropertyChanged(nameof(Height));
            }
        }

        public ICommand ItemSelectedCommand { get; set; }

        public double Left
        {
            get => left;
            set
            {
                if (left.Equals(value)) return;

                left = value;
                NotifyPropertyChanged(nameof(Left));
            }
        }

        public IList<MaskedEventData> MaskedEventData
        {
            get => maskedEventData;
            set
            {
                // There is no equality check here, so assigning the same list again still raises a
                // notification.
                maskedEventData = value;
                NotifyPropertyChanged(nameof(MaskedEventData));
            }
        }

        /// <summary>
        /// ExecuteItemSelected reads EventGroup and EventId from this, so it must refer to the row
        /// whose checkbox changed.
        /// </summary>
        public MaskedEventData SelectedMaskedEvent { get; set; }
        public string Title => Resources.MaskedEventsTitle;

        public double Top
        {
            get => top;
            set
            {
                if (top.Equals(value)) return;

                top = value;
                NotifyPropertyChanged(nameof(Top));
            }
        }

        public ICommand UnMaskSelectedCommand { get; set; }

        public double Width
        {
            get => width;
            set
            {
                if (width.Equals(value)) return;

                width = value;
                NotifyPropertyChanged(nameof(Width));
            }
        }

        public WindowState WindowState
        {
            get => windowState;
            set
            {
                if (windowState == value) return;

                windowState = value;
                NotifyPropertyChanged(nameof(WindowState));
            }
        }

        #endregion

        #region Methods

        public void ShowMaskedEventsWindow()
        {
            window = viewFactory.CreateView<IMaskedEventsWindow>(Resources.MaskedEventsWindowName);
            // If the factory returns no view, nothing is shown and earlier selections are kept.
            if (window == null) return;

            // Clearing here makes a reopened dialog start with no pending selections.
            itemsToUnMask.Clear();
            window.DataContext = this;
            window.ShowDialog();
            window.Activate();
        }

        private void ExecuteCloseWindow()
        {
            window.Close();
        }

        private void ExecuteItemSelected(bool isChecked)
        {
            // existingValues is null when the group has no pending entry yet.
            itemsToUnMask.TryGetValue(SelectedMaskedEvent.EventGroup, out var existingValues);

            // if the event is checked then add it to the dictionary of items to unmask
            if (isChecked)
            {
                // add to existing
                if (existingValues == null)
                {
                    existingValues = new HashSet<string>();
                }
                existingValues.Add(SelectedMaskedEvent.EventId);
                // existingValues is either the set already stored or a new one, so the update
                // delegate simply keeps it. For example, ticking A1 and then A2 in group A gives
                // {A: {A1, A2}}.
                itemsToUnMask.AddOrUpdate(SelectedMaskedEvent.EventGroup, existingValues, (key, oldValue) => existingValues);
                return;
            }

            // event is unchecked, remove if it exists already
            if (existingValues != null)
            {
                // remove
                if (existingValues.Contains(SelectedMaskedEvent.EventId))
                {
                    existingValues.Remove(SelectedMaskedEvent.EventId);
                }

                // don't want to send a message by a whole group of events if the group has no data in it
                if (existingValues.Count == 0)
                {
                    // For example, from {A: {A1, A2}}, unticking A1 leaves {A2}. Unticking A2 as
                    // well empties the set, so group A is removed.
                    itemsToUnMask.TryRemove(SelectedMaskedEvent.EventGroup, out var _);
                }
            }
        }

        private void ExecuteUnMaskSelectedEvents()
        {
            // With nothing ticked, no signal is sent and the window stays open.
            if (itemsToUnMask.Count == 0) return;

            // ReadOnlyDictionary wraps itemsToUnMask rather than copying it.
            signalBus.Send(new SelectedEventsUnMasked(new ReadOnlyDictionary<string, ISet<string>>(itemsToUnMask)));
            window.Close();
        }

        private void InitialiseLayout()
        {
            // The window is registered under its name before its layout is loaded.
            windowLayoutSerializer.RegisterWindow(this, Resources.MaskedEventsWindowName);
            windowLayoutSerializer.LoadLayout(this);
        }

        private void RegisterDefaultLayoutSetting(string setting, int value)
        {
            // Each default is stored under the window name, the layout setting section and the
            // given setting key.
            configurationService.RegisterDefaultValue(Resources.MaskedEventsWindowName, Resources.MaskedEventsLayoutSetting, setting, value);
        }

        private void SetDefaultValues()
        {
            // Height and width both default to 400. No defaults are registered for position or
            // window state.
            RegisterDefaultLayoutSetting(Resources.MaskedEventsHeightSetting, 400);
            RegisterDefaultLayoutSetting(Resources.MaskedEventsWidthSetting, 400);
        }

        #endregion
    }
}
