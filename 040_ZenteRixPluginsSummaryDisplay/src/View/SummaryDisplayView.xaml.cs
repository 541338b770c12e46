/*
 * Hosts a Windows Forms SummaryControl inside the WPF view and passes its mouse, drop and disposal
 * events to the SummaryDisplayViewModel. The constructor builds the control and subscribes the
 * handlers. The view model arrives later through DataContextChanged, which links it and the
 * control both ways. Click handlers turn a grid column into a parameter Guid, then ask the view
 * model for a context menu or the parameter's properties.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ZenteRix.Plugins.SummaryDisplay.Interfaces;
using ZenteRix.Plugins.SummaryDisplay.ViewModel;
using ZenteRix.Plugins.SummaryDisplay.Controls;
using ZenteRix.Platform.Presentation.Wpf.WindowsForms;

namespace ZenteRix.Plugins.SummaryDisplay.View
{
    public partial class SummaryDisplayView : UserControl, ISummaryDisplayView
    {
        private readonly SummaryControl summaryControl;
        /// <summary>
        /// Stays null until a SummaryDisplayViewModel becomes the DataContext; the mouse-click and
        /// drop handlers check for that.
        /// </summary>
        private SummaryDisplayViewModel viewModel;

        public SummaryDisplayView()
        {
            InitializeComponent();

            // Enables Actipro docking's interop focus tracking on the Windows Forms host element.
            ActiproSoftware.Windows.Controls.Docking.InteropFocusTracking.SetIsEnabled(WindowsFormsHostElement, true);

            DataContextChanged += HandleEventDisplayViewDataContextChanged;

            summaryControl = new SummaryControl();
            WindowsFormsHostElement.Child = summaryControl;

            // Configure the column header click events
            summaryControl.DataGridViewHeaderControl.ColumnHeaderMouseClick += HandleDataGridViewHeaderControlColumnHeaderMouseClick;
            summaryControl.DataGridViewControl.ColumnHeaderMouseClick += HandleDataGridViewControlColumnHeaderMouseClick;
            summaryControl.DataGridViewControl.MouseClick += HandleDataGridViewControlMouseClick;
            summaryControl.Disposed += HandleDataGridViewControlDisposed;
            summaryControl.ParametersDropped += HandleSummaryControlParametersDropped;
        }

        /// <summary>
        /// Reads the Guid prefix of a main-table column name: a name like "&lt;id&gt;|Max" yields
        /// the Guid parsed from &lt;id&gt;. An empty name or one without '|' gives Guid.Empty,
        /// which callers treat as a non-parameter column. A first segment that is not a valid Guid
        /// makes Guid.Parse throw FormatException.
        /// </summary>
        private System.Guid GetParameterIdentifierFromMainTableColumn(int columnIndex)
        {
            string name = summaryControl.DataGridViewControl.Columns[columnIndex].Name;
            if(string.IsNullOrEmpty(name))
            {
                return System.Guid.Empty;
            }

            // The column name starts with the parameter id (Guid) separated with '|'
            if(!name.Contains('|'))
            {
                return System.Guid.Empty;
            }

            name = name.Split('|').First();
            return System.Guid.Parse(name);
        }

        #region ISummaryDisplayView Implementation

        public string Title { get; set; }

        #endregion

        #region private Methods

        /// <summary>
        /// Only a SummaryDisplayViewModel replaces the stored view model; any other DataContext
        /// leaves the previous one in place. Both links are made before UpdateStyleFromViewModel,
        /// so the control styles itself from the new view model.
        /// </summary>
        private void HandleEventDisplayViewDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is SummaryDisplayViewModel)
            {
                viewModel = e.NewValue as SummaryDisplayViewModel;
                if (viewModel != null)
                {
                    viewModel.SummaryControl = summaryControl;
                    summaryControl.SetViewModel(viewModel);

                    // Set initial stylings
                    summaryControl.UpdateStyleFromViewModel();
                }
            }
        }

        /// <summary>
        /// Detaches the click handlers and this handler from the disposed control so it no longer
        /// calls back into this view.
        /// </summary>
        private void HandleDataGridViewControlDisposed(object sender, EventArgs e)
        {
            summaryControl.DataGridViewHeaderControl.ColumnHeaderMouseClick -= HandleDataGridViewHeaderControlColumnHeaderMouseClick;
            summaryControl.DataGridViewControl.ColumnHeaderMouseClick -= HandleDataGridViewControlColumnHeaderMouseClick;
            summaryControl.DataGridViewControl.MouseClick -= HandleDataGridViewControlMouseClick;
            summaryControl.Disposed -= HandleDataGridViewControlDisposed;
        }

        private void HandleDataGridViewControlColumnHeaderMouseClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            // Only a left click opens the menu. InitialiseContextMenuForParameters builds the
            // items before ItemsSource is set, so the opened menu shows the clicked parameter's
            // entries.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // When clicking the header, display the parameter specific context menu
                var parameterIdentifier = GetParameterIdentifierFromMainTableColumn(e.ColumnIndex);
                if (parameterIdentifier == Guid.Empty)
                {
                    return;
                }

                viewModel.InitialiseContextMenuForParameters(parameterIdentifier);
                WindowsFormsHostElement.ContextMenu.ItemsSource = viewModel.ContextMenuItems;
                WindowsFormsHostElement.ContextMenu.IsOpen = true;
            }
        }

        private void HandleDataGridViewControlMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }
            // HitTest reports -1 for a miss, so ColumnIndex > 0 skips misses and the first column.
            // This branch runs for any mouse button, so a right click on a parameter column also
            // opens its properties before the general menu.
            var hitTest = summaryControl.DataGridViewControl.HitTest(e.X, e.Y);
            if (hitTest.ColumnIndex > 0)
            {
                var parameterIdentifier = GetParameterIdentifierFromMainTableColumn(hitTest.ColumnIndex);
                if (parameterIdentifier != Guid.Empty)
                {
                    // Open properties for the parameter
                    viewModel.ShowParameterProperties(parameterIdentifier, false);
                }
            }
            // Set the clicked row as highlighted row
            if(hitTest.RowIndex > 0)
            {
                // A row index of 0, or -1 for a miss, leaves SelectedRow unchanged.
                viewModel.SelectedRow = hitTest.RowIndex;
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // When right clicking, always show the same context menu
                viewModel.InitialiseContextMenu();
                WindowsFormsHostElement.ContextMenu.ItemsSource = viewModel.ContextMenuItems;
                WindowsFormsHostElement.ContextMenu.IsOpen = true;
            }
        }

        private void HandleDataGridViewHeaderControlColumnHeaderMouseClick(object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // When clicking the header, display the parameter specific context menu
                var parameterIdentifierString = (string)summaryControl.DataGridViewHeaderControl.Columns[e.ColumnIndex].Tag;
                // The header table keeps the parameter Guid as a string in the column Tag. Columns
                // without one are ignored, and a Tag that is not a Guid makes Guid.Parse throw.
                if (string.IsNullOrEmpty(parameterIdentifierString))
                {
                    return;
                }

                viewModel.InitialiseContextMenuForParameters(Guid.Parse(parameterIdentifierString));
                WindowsFormsHostElement.ContextMenu.ItemsSource = viewModel.ContextMenuItems;
                WindowsFormsHostElement.ContextMenu.IsOpen = true;
            }
        }

        private void HandleSummaryControlParametersDropped(object sender, DraggedParametersEventArgs e)
        {
            // Nothing to do without a view model or dropped parameters
            if (viewModel == null || !e.ParameterSetModels.Any())
            {
                return;
            }

            // Only the first dropped parameter is checked. If it belongs to this display's scope,
            // the drop is a reorder inside the display; otherwise every dropped parameter is
            // added.
            var firstParameter = e.ParameterSetModels.First();
            if (viewModel.ScopeIdentity.Identity.Equals(firstParameter.ParentIdentity))
            {
                // Parameters dropped within this display are reordered
                viewModel.ReorderParameters(firstParameter);
                return;
            }

            viewModel.AddParameters(e.ParameterSetModels);
        }

        private void HandlePlotMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The click point is taken relative to the chart's grid lines panel before the view
            // model hit-tests it; with no view model nothing happens.
            viewModel?.HitTest(e.GetPosition(SciChartSurface.GridLinesPanel as UIElement));
        }

        #endregion
    }
}
