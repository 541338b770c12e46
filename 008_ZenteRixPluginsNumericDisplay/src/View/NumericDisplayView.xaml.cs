/*
 * Hosts a Windows Forms NumericControl inside the WPF view and connects it to a numeric display
 * view model. The view model arrives through DataContextChanged, which binds it once and sets this
 * view as its View. Mouse, click and drop events from the control are then turned into view model
 * calls. The public methods let the view model push properties, data, busy state and snapshots
 * back down to the control.
 */
using ActiproSoftware.Windows.Controls.Docking;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Platform.Presentation.Wpf.WindowsForms;
using ZenteRix.Plugins.NumericDisplay.Control;
using ZenteRix.Plugins.NumericDisplay.Interfaces;
using ZenteRix.Plugins.NumericDisplay.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ZenteRix.Plugins.NumericDisplay.View
{
    using System.Windows.Forms;
    using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;

    public partial class NumericDisplayView : INumericDisplayView
    {
        private readonly NumericControl numericControl;
        private INumericDisplayViewModel viewModel;

        public NumericDisplayView(IComponentResolver componentResolver)
        {
            InitializeComponent();
            InteropFocusTracking.SetIsEnabled(WindowsFormsHostElement, true);
            DataContextChanged += HandleNumericDisplayViewDataContextChanged;
            numericControl = new NumericControl(componentResolver);
            numericControl.Load += HandleNumericControlLoad;
            numericControl.MouseDown += HandleNumericControlMouseDown;
            numericControl.ParameterClicked += HandleNumericControlParameterClicked;
            numericControl.ParametersDropped += HandleNumericControlParametersDropped;

            // Assigning the control as the host element's child is what makes the Windows Forms
            // control appear inside the WPF layout.
            WindowsFormsHostElement.Child = numericControl;
        }

        public string? Title { get; set; }

        private void HandleNumericControlParametersDropped(object? sender, DraggedParametersEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            // A drop is applied only when the first dropped model's parent differs from this
            // display's scope identity, so parameters dragged out of this same display and dropped
            // back onto it are ignored. Only the first model is checked, and an empty set makes
            // First throw.
            var viewModelId = viewModel.ScopeIdentity.Identity;
            var parentId = e.ParameterSetModels.First().ParentIdentity;

            if (!viewModelId.Equals(parentId))
            {
                viewModel?.UpdateParametersFromDropEvent(e.ParameterSetModels);
            }
        }

        private void HandleNumericControlLoad(object sender, EventArgs e)
        {
            // A view model that already holds a view is not refreshed again here; with no view
            // model bound, the refresh below does nothing.
            if (viewModel?.View != null)
            {
                return;
            }
            
            viewModel?.RefreshView();
        }

        private void HandleNumericControlKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(viewModel == null)
            {
                return;
            }

            // Up selects the next parameter with true, Down with false, and Delete removes the
            // selected ones; any other key is ignored.
            switch(e.Key)
            {
                case Key.Up:
                    viewModel.SelectNextParameter(true);
                    break;
                case Key.Down:
                    viewModel.SelectNextParameter(false);
                    break;
                case Key.Delete:
                    viewModel.RemoveSelectedParameters();
                    break;
            }
        }

        private void HandleNumericControlParameterClicked(object? sender, ClickArgs e)
        {
            viewModel?.SelectParameter(e.InstanceIdentifier, e.DoubleClick, e.CtrlKeyPressed, e.ShiftKeyPressed);
        }

        private void HandleNumericControlMouseDown(object? sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }
            
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // The menu items are built first so that ContextMenuItems is filled before it is
                // bound; if the host has no WPF context menu, nothing opens.
                viewModel.InitialiseContextMenu();

                var contextMenu = WindowsFormsHostElement.ContextMenu;
                if (contextMenu != null)
                {
                    contextMenu.ItemsSource = viewModel.ContextMenuItems;
                    contextMenu.IsOpen = true;
                }
            }
        }

        private void HandleNumericDisplayViewDataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            var eNewValue = e.NewValue;
            // Only the first non-null data context is taken, and later changes are ignored while a
            // view model is bound. A context of any type other than NumericDisplayViewModel is
            // skipped.
            if (eNewValue == null || viewModel != null)
            {
                return;
            }

            if (eNewValue is NumericDisplayViewModel)
            {
                viewModel = e.NewValue as INumericDisplayViewModel;

                if (viewModel != null)
                {
                    // View is set before RefreshView so the view model already holds this view
                    // when it refreshes.
                    viewModel.View = this;
                    viewModel.RefreshView();
                }
            }
        }

        /// <summary>
        /// This method and the ones after it forward the view model's requests straight to the
        /// hosted control.
        /// </summary>
        public void CaptureDisplayToImage(ILogger logger, ISignalBus signalBus, string filePath)
        {
            numericControl.CaptureDisplayToImage(logger, signalBus, filePath);
        }

        public void ClearDisplay()
        {
            numericControl.ClearDisplay();
        }

        public void SendDisplayPropertiesToDisplay(DisplayProperties displayProperties)
        {
            numericControl.UpdateDisplayProperties(displayProperties);
        }

        public void ShouldUpdate(bool value)
        {
            numericControl.SetShouldUpdate(value);
        }

        public void UpdateIsBusy(bool value)
        {
            numericControl.SetIsBusy(value);
        }
        
        public void UpdateDisplay(Dictionary<Guid, ParameterDisplayItem> displayItems)
        {
            numericControl.UpdateDisplay(displayItems);
        }

        public void UpdateLongestStrings(LargestStrings longestDisplayStrings)
        {
            numericControl.UpdateLongestStrings(longestDisplayStrings);
        }
    }
}
