/*
 * Shows a lap summary table as two stacked DataGridViews: a main grid bound to a caller-supplied
 * DataTable, and a header grid above it whose columns each span one run of adjacent main-grid
 * columns that share a Tag, acting as group headers. SetDataSource moves to the UI thread and
 * rebinds the table under a lock. It then colours cells from each table column's extended
 * properties and calls SyncHeaderColumnHeaders, which recomputes the group widths from the main
 * grid's column widths and scroll offset. Scrolling, resizing and column-width changes run the
 * same sync. SetViewModel must be called before Load, because the load handler, the header sync
 * and the rebinding dereference the view model without checks. Dragging from a main-grid column at
 * index 3 or above yields a cloned parameter set, and a drop reports the target header column to
 * the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Media;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.WindowsForms;
using ZenteRix.Plugins.Controls;
using ZenteRix.Plugins.Controls.Helpers;
using ZenteRix.Plugins.SummaryDisplay.Interfaces;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

// ReSharper disable LocalizableElement

namespace ZenteRix.Plugins.SummaryDisplay.Controls
{
    /// <summary>
    /// A display designed to show the difference per Parameter per Lap
    /// </summary>
    internal class SummaryControl : DragDropControlBase, ISummaryControl
    {
        /// <summary>
        /// Null until SetViewModel is called; the constructor runs without it, so only handlers
        /// reached after Load may rely on it.
        /// </summary>
        private ISummaryDisplayViewModel viewModel;

        /// <summary>
        /// Starting Top of the main grid, and the height the size handler reserves above it for the
        /// header grid.
        /// </summary>
        private const int DataGridMainTopOffset = 19;
        /// <summary>
        /// Main-grid columns below this index are never drag sources, and header sync is skipped
        /// while the grid has fewer columns than this.
        /// </summary>
        private const int MinimumColumnCount = 3;

        /// <summary>
        /// Used as the ForeColor of the column header style, not as a background.
        /// </summary>
        private readonly Color colourHeaderBackground = Color.FromArgb(255, 224, 224, 224);
        /// <summary>
        /// Held while the bound table is swapped or cleared, so a rebind and a clear cannot
        /// interleave.
        /// </summary>
        private readonly object lockDataTable = new object();

        /// <summary>
        /// Set at the end of InitialiseDataGridViews; the public update methods do nothing before
        /// then.
        /// </summary>
        private bool dataGridsAreInitialised = false;
        internal DataGridView DataGridViewControl;
        internal DataGridView DataGridViewHeaderControl;
        private DataTable dataTable;
        /// <summary>
        /// Set in the Load handler; ClearDisplay, SetDataSource and UpdateStyleFromViewModel return
        /// early until it is true.
        /// </summary>
        private bool displayIsLoaded = false;
        /// <summary>
        /// Lets the SelectAll in GetSummaryDisplayContents survive the SelectionChanged handler,
        /// which otherwise clears every selection.
        /// </summary>
        private bool copyingFromClipboard = false;

        /// <summary>
        /// Grids are built and their events wired before a view model exists; the
        /// UpdateStyleFromViewModel call inside InitialiseDataGridViews returns early because the
        /// control has not loaded yet.
        /// </summary>
        public SummaryControl()
        {
            InitialiseDataGridViews();
            SubscribeToDataGridEvents();
        }

        #region DragDropControlBase overrides
        /// <summary>
        /// Returns an empty list unless the click is on a column at index 3 or above whose name
        /// contains '|'. The text before the first '|' is parsed as a Guid, so a name such as
        /// "&lt;guid&gt;|Max" maps to that parameter set. A non-Guid prefix makes new Guid throw
        /// FormatException.
        /// </summary>
        protected override IReadOnlyList<ParameterSetModel> GetParameterSetModelsToDragBasedOnClick(int x, int y)
        {
            List<ParameterSetModel> retVal = new List<ParameterSetModel>();

            // Determine which column was clicked and whether it is a column that is a parameter set id
            var clickedColumnIndex = DataGridViewControl.HitTest(x, y).ColumnIndex;

            // A click outside any column gives ColumnIndex -1, which also fails this test.
            if (clickedColumnIndex >= MinimumColumnCount)
            {
                var columnName = DataGridViewControl.Columns[clickedColumnIndex].Name;

                if (!string.IsNullOrEmpty(columnName) && columnName.Contains('|'))
                {
                    columnName = columnName.Split('|').First();

                    var parameterModel = viewModel.GetParameterSetModelFromInstanceIdentifier(new Guid(columnName));
                    retVal.Add(parameterModel.Clone());
                }
            }

            return retVal;
        }

        /// <summary>
        /// The drop position arrives in screen coordinates and is converted to client coordinates,
        /// then hit-tested on the header grid's top row. The header grid's column 0 is the filler
        /// over the lap columns, so group indices are shifted down by one. For example, a drop on
        /// header column 2 reports 1, while columns 0 and 1 both report 0. A miss (-1) is passed
        /// through unchanged.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs e)
        {
            // Determine which column was dropped on
            Point cp = PointToClient(new Point(e.X, e.Y));
            var clickedColumnIndex = DataGridViewHeaderControl.HitTest(cp.X, 0).ColumnIndex;

            if (clickedColumnIndex > 0)
            {
                // Offset to remove the filler column at the front
                clickedColumnIndex -= 1;
            }

            viewModel.SetDragDropTargetColumnIndex(clickedColumnIndex);

            base.OnDragDrop(e);
        }

        /// <summary>
        /// Uses the same column threshold as GetParameterSetModelsToDragBasedOnClick, so a drag
        /// only starts where a parameter set can be resolved.
        /// </summary>
        protected override bool ShouldStartDrag(int x, int y)
        {
            var clickedColumnIndex = DataGridViewControl.HitTest(x, y).ColumnIndex;
            return clickedColumnIndex >= MinimumColumnCount;
        }

        /// <summary>
        /// The grid handlers are attached in SubscribeToDataGridEvents, not here, but
        /// UnsubscribeFromEvents detaches both sets.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            Disposed += HandleSummaryControlDisposed;
            Load += HandleSummaryControlLoad;
            SizeChanged += HandleSummaryControlSizeChanged;
        }

        /// <summary>
        /// Called from the Disposed handler, so after disposal neither this control's own events
        /// nor the grid events reach these handlers.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            Disposed -= HandleSummaryControlDisposed;
            Load -= HandleSummaryControlLoad;
            SizeChanged -= HandleSummaryControlSizeChanged;

            if (DataGridViewControl != null)
            {
                DataGridViewControl.Scroll -= HandleDataGridViewControlScroll;
                DataGridViewControl.SelectionChanged -= HandleDataGridViewControlSelectionChanged;
                DataGridViewControl.ColumnWidthChanged -= HandleDataGridViewControlColumnWidthChanged;
            }

            if (DataGridViewHeaderControl != null)
            {
                DataGridViewHeaderControl.ColumnHeaderMouseDoubleClick -= HandleDataGridViewHeaderControlColumnHeaderMouseDoubleClick;
                DataGridViewHeaderControl.MouseDown -= HandleDataGridViewHeaderControlMouseDown;
                DataGridViewHeaderControl.MouseMove -= HandleDataGridViewHeaderControlMouseMove;
            }
        }
        #endregion

        private void InitialiseDataGridViews()
        {
            var columnHeaderStyle = new DataGridViewCellStyle
            {
                BackColor = SystemColors.ControlDarkDark,
                ForeColor = colourHeaderBackground,
                Alignment = DataGridViewContentAlignment.MiddleCenter
            };

            var defaultRowStyle = new DataGridViewCellStyle
            {
                Alignment = DataGridViewContentAlignment.MiddleCenter,
                Padding = new Padding(5, 0, 5, 0)
            };

            DataGridViewHeaderControl = new DataGridView
            {
                AutoGenerateColumns = false,
                AllowDrop = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToOrderColumns = false,
                AllowUserToResizeColumns = false,
                AllowUserToResizeRows = false,
                BorderStyle = BorderStyle.None,
                ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                EnableHeadersVisualStyles = false,
                RowHeadersVisible = false,
                Left = -1,
                Top = -1,
                ScrollBars = ScrollBars.Horizontal,
                EditMode = DataGridViewEditMode.EditProgrammatically,
                ColumnHeadersDefaultCellStyle = columnHeaderStyle,
                RowsDefaultCellStyle = defaultRowStyle,
                Name = "SummaryDisplayGrid_Parameters",
                AccessibleName = "SummaryDisplayGrid_Parameters"
            };

            DataGridViewControl = new DataGridView
            {
                AutoGenerateColumns = true,
                AllowDrop = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToOrderColumns = false,
                AllowUserToResizeColumns = true,
                AllowUserToResizeRows = false,
                BorderStyle = BorderStyle.None,
                ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single,
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing,
                EnableHeadersVisualStyles = false,
                RowHeadersVisible = false,
                Left = -1,
                Top = DataGridMainTopOffset,
                ScrollBars = ScrollBars.Both,
                EditMode = DataGridViewEditMode.EditProgrammatically,
                ColumnHeadersDefaultCellStyle = columnHeaderStyle,
                RowsDefaultCellStyle = defaultRowStyle,
                ShowCellToolTips = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells,
                ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText,
                Name = "SummaryDisplayGrid_Laps",
                AccessibleName = "SummaryDisplayGrid_Laps"
            };

            // Make sure they are both double buffered
            typeof(DataGridView).InvokeMember("DoubleBuffered",
                System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic, null,
                DataGridViewHeaderControl, new object[] { true });

            // DoubleBuffered is a protected Control property, so it can only be set from outside
            // through reflection; this reduces flicker during frequent rebinds and refreshes.
            typeof(DataGridView).InvokeMember("DoubleBuffered",
                System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic, null,
                DataGridViewControl, new object[] { true });

            // The header grid is added first, so the main grid sits on top where the two overlap.
            Controls.Add(DataGridViewHeaderControl);
            Controls.Add(DataGridViewControl);

            dataGridsAreInitialised = true;

            UpdateStyleFromViewModel();
        }

        /// <summary>
        /// Setting FirstDisplayedScrollingRowIndex can throw, for example when the index is out of
        /// range. The exception is logged through the view model, if one is set, and not rethrown.
        /// </summary>
        private void SetFirstDisplayedScrollIndex(int firstRowIndex)
        {
            try
            {
                DataGridViewControl.FirstDisplayedScrollingRowIndex = firstRowIndex;
            }
            catch (Exception e)
            {
                viewModel?.AddWarningMessageToLogFile(@"Exception setting first row index, index=" + firstRowIndex + @", exception was: " + e);
            }
        }

        /// <summary>
        /// Builds tab-separated text with two header lines followed by the copied rows. The grid
        /// copies without header text, so the headers are rebuilt here. Line one has a blank cell
        /// per enabled column, then each parameter name followed by one extra tab per additional
        /// statistic. Line two lists the column names, then every statistic. For columns
        /// ["Lap","Time"] and {"Speed":["Min","Max"]}, line one is " \t \tSpeed\t\t" and line two
        /// is "Lap\tTime\tMin\tMax\t".
        /// </summary>
        internal DataObject GetSummaryDisplayContents(List<string> enabledColumns, Dictionary<string, List<string>> enabledStatisticsPerParameter)
        {
            // Without this flag, SelectionChanged would clear the SelectAll before
            // GetClipboardContent runs.
            copyingFromClipboard = true;
            DataGridViewControl.SelectAll();
            var rowsContentObject = DataGridViewControl.GetClipboardContent();
            DataGridViewControl.ClearSelection();
            copyingFromClipboard = false;

            // GetClipboardContent returns null when there is nothing to copy, for example an empty
            // grid.
            if (rowsContentObject == null)
                return null;

            var rowsContent = rowsContentObject.GetData(DataFormats.Text);

            // Copy the headers from the grids
            string headersContent = "";
            foreach (var column in enabledColumns)
                headersContent += " \t";

            foreach (var parameter in enabledStatisticsPerParameter)
            {
                headersContent += parameter.Key + "\t";
                for (int i = 1; i < parameter.Value.Count; i++)
                {
                    headersContent += "\t";
                }
            }

            headersContent += "\r\n";

            headersContent = enabledColumns.Aggregate(headersContent, (current, column) => current + column + "\t");
            // SelectMany walks the dictionary in the same order as the earlier loop, so each
            // statistic lands under its parameter name.
            headersContent = enabledStatisticsPerParameter.SelectMany(parameter => parameter.Value).Aggregate(headersContent, (current, statistic) => current + statistic + "\t");

            headersContent += "\r\n";

            var contents = headersContent + rowsContent;

            return new DataObject(DataFormats.Text, contents);
        }

        /// <summary>
        /// Header-grid mouse down and move are forwarded to the base control, so a drag can also
        /// begin from the group header strip.
        /// </summary>
        private void SubscribeToDataGridEvents()
        {
            // Note: viewModel may be null at this point (constructor) - SetViewModel is called later
            DataGridViewControl.Scroll += HandleDataGridViewControlScroll;
            DataGridViewControl.SelectionChanged += HandleDataGridViewControlSelectionChanged;
            DataGridViewControl.ColumnWidthChanged += HandleDataGridViewControlColumnWidthChanged;

            DataGridViewHeaderControl.ColumnHeaderMouseDoubleClick += HandleDataGridViewHeaderControlColumnHeaderMouseDoubleClick;
            DataGridViewHeaderControl.MouseDown += HandleDataGridViewHeaderControlMouseDown;
            DataGridViewHeaderControl.MouseMove += HandleDataGridViewHeaderControlMouseMove;
        }

        /// <summary>
        /// Walks the main-grid columns left to right, summing the widths of visible columns into a
        /// pixel offset. Each time the Tag changes, it records the current offset as a group start,
        /// the Tag as header text, and the column name before '|' as the header Tag. The header
        /// grid gets a filler column as wide as the first group's start, then one column per group.
        /// Example: lap columns with null Tag and visible widths 40+80+60, then two "A" columns of
        /// 50 and one "B" column of 70. This gives filler 180, A 100 and B 70.
        /// </summary>
        private void SyncHeaderColumnHeaders(bool forceRefresh)
        {
            if (DataGridViewControl.ColumnCount < MinimumColumnCount)
                return;

            var columnIndexes = new List<int>();
            var columnWidths = new List<int>();
            var columnHeaders = new List<string>();
            var columnNames = new List<string>();

            string lastTag = null;
            int index = 0;

            // This shifts every group start and the filler width by one pixel.
            if (!viewModel.ShowGrid)
                index += -1; // Offset by 1 because we're suppressing the grid so we don't need margins

            // Column 0 is always hidden; columns 1 to 3 follow the view model's lap number, name
            // and time flags.
            DataGridViewControl.Columns[0].Visible = false;
            DataGridViewControl.Columns[1].Visible = viewModel.ShowLapNumber;
            DataGridViewControl.Columns[2].Visible = viewModel.ShowLapName;
            DataGridViewControl.Columns[3].Visible = viewModel.ShowLapTime;

            // When no lap column is shown, the filler header column is hidden too.
            var firstGridVisible = viewModel.ShowLapNumber || viewModel.ShowLapName || viewModel.ShowLapTime;

            foreach (DataGridViewColumn column in DataGridViewControl.Columns)
            {
                // Widths are collected for every column, hidden ones included, so they can be
                // reapplied by index on the next rebind.
                columnWidths.Add(column.Width);
                var tag = (string)column.Tag;

                // A matching Tag extends the current group. A Tag that reappears after a different
                // one starts a new group.
                if (tag == lastTag)
                {
                    if (column.Visible)
                        index += column.Width;
                    continue;
                }

                columnHeaders.Add(tag);
                columnIndexes.Add(index);
                var name = string.Empty;

                if (column.Name != null)
                {
                    name = column.Name.Split('|').First();
                }

                columnNames.Add(name);
                lastTag = tag;
                if (column.Visible)
                    index += column.Width;
            }

            // If we have rows but no columns (i.e. rowcount - rowheader column = 0)
            if (columnIndexes.Count == 0)
            {
                DataGridViewHeaderControl.Columns.Clear();
                var columnHeader = new DataGridViewTextBoxColumn
                {
                    HeaderText = string.Empty,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    Width = index
                };

                DataGridViewHeaderControl.Columns.Add(columnHeader);

                return;
            }

            // If we've never synced before, clear the header columns and re-add
            if (forceRefresh || DataGridViewHeaderControl.ColumnCount != columnIndexes.Count + 1)
            {
                DataGridViewHeaderControl.Columns.Clear();
                var columnHeader = new DataGridViewTextBoxColumn
                {
                    HeaderText = string.Empty,
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    Width = columnIndexes[0],
                    Visible = firstGridVisible
                };

                DataGridViewHeaderControl.Columns.Add(columnHeader);

                for (int i = 0; i < columnHeaders.Count - 1; i++)
                {
                    columnHeader = new DataGridViewTextBoxColumn
                    {
                        HeaderText = columnHeaders[i],
                        SortMode = DataGridViewColumnSortMode.NotSortable,
                        Tag = columnNames[i],
                        Width = columnIndexes[i + 1] - columnIndexes[i]
                    };

                    DataGridViewHeaderControl.Columns.Add(columnHeader);
                }

                // The last group has no following start, so its width runs to the end of the
                // accumulated offset.
                var lastColumnWidth = index - columnIndexes.Last();

                // We need to resize it if the vertical scroll bar is displayed
                if (DataGridViewControl.Controls.OfType<VScrollBar>().First().Visible &&
                    DataGridViewControl.Controls.OfType<HScrollBar>().First().Visible)
                {
                    lastColumnWidth += SystemInformation.VerticalScrollBarWidth;
                }

                columnHeader = new DataGridViewTextBoxColumn
                {
                    HeaderText = columnHeaders.Last(),
                    SortMode = DataGridViewColumnSortMode.NotSortable,
                    Tag = columnNames.Last(),
                    Width = lastColumnWidth
                };

                DataGridViewHeaderControl.Columns.Add(columnHeader);
            }
            else
            {
                DataGridViewHeaderControl.Columns[0].Width = columnIndexes[0];
                DataGridViewHeaderControl.Columns[0].Visible = firstGridVisible;

                for (int i = 0; i < columnHeaders.Count - 1; i++)
                {
                    DataGridViewHeaderControl.Columns[i + 1].Width = columnIndexes[i + 1] - columnIndexes[i];
                }

                var lastColumnWidth = index - columnIndexes.Last();

                // We need to resize it if the vertical scroll bar is displayed
                if (DataGridViewControl.Controls.OfType<VScrollBar>().First().Visible &&
                    DataGridViewControl.Controls.OfType<HScrollBar>().First().Visible)
                {
                    lastColumnWidth += SystemInformation.VerticalScrollBarWidth;
                }

                DataGridViewHeaderControl.Columns[columnHeaders.Count].Width = lastColumnWidth;
            }

            // Copying the main grid's horizontal scroll offset keeps the group headers aligned
            // with the scrolled cells.
            DataGridViewHeaderControl.HorizontalScrollingOffset = DataGridViewControl.HorizontalScrollingOffset;

            // Stored on the view model so SetDataSourceOnUiThread can restore user-chosen widths
            // after rebinding.
            viewModel.ColumnWidths = columnWidths;
        }

        #region Event Handlers
        private void HandleSummaryControlDisposed(object sender, EventArgs e)
        {
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// displayIsLoaded must be set before the style update, or that call would return early.
        /// The view model is dereferenced here, so it must already be set.
        /// </summary>
        private void HandleSummaryControlLoad(object sender, EventArgs e)
        {
            displayIsLoaded = true;
            UpdateStyleFromViewModel();
            viewModel.RequestUpdateDisplay();
        }

        /// <summary>
        /// The header grid only needs to match the width. The header sync runs again because
        /// resizing can change scroll bar visibility and offsets.
        /// </summary>
        private void HandleSummaryControlSizeChanged(object sender, EventArgs e)
        {
            DataGridViewControl.Height = ClientRectangle.Height - DataGridMainTopOffset;
            DataGridViewHeaderControl.Width = ClientRectangle.Width;
            DataGridViewControl.Width = ClientRectangle.Width;
            SyncHeaderColumnHeaders(false);
        }

        // Forward mouse events to the drag/drop base control
        private void HandleDataGridViewHeaderControlMouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        private void HandleDataGridViewHeaderControlMouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        /// <summary>
        /// A user resizing a main-grid column changes the width of the group that contains it.
        /// </summary>
        private void HandleDataGridViewControlColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            SyncHeaderColumnHeaders(false);
        }

        /// <summary>
        /// The header column's Tag is the Guid text taken from the main-grid column name. The
        /// filler column has no Tag, so double-clicking it does nothing. A Tag that is not a Guid
        /// would make Guid.Parse throw.
        /// </summary>
        private void HandleDataGridViewHeaderControlColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            string tag = (string)DataGridViewHeaderControl.Columns[e.ColumnIndex].Tag;

            if (string.IsNullOrEmpty(tag) || viewModel == null)
                return;

            viewModel.ShowParameterProperties(Guid.Parse(tag), true);
        }

        private void HandleDataGridViewControlScroll(object sender, ScrollEventArgs e)
        {
            SyncHeaderColumnHeaders(false);
        }

        /// <summary>
        /// Outside a copy, any selection is cleared at once, so cells never stay highlighted.
        /// </summary>
        private void HandleDataGridViewControlSelectionChanged(object sender, EventArgs e)
        {
            if (copyingFromClipboard)
                return;

            DataGridViewControl.ClearSelection();
        }
        #endregion

        #region ISummaryControl implementation
        /// <summary>
        /// Resizing changes the column widths, so the group headers are re-synced before both grids
        /// repaint.
        /// </summary>
        public void AutoResizeColumns()
        {
            DataGridViewControl.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
            SyncHeaderColumnHeaders(false);
            DataGridViewHeaderControl.Refresh();
            DataGridViewControl.Refresh();
        }

        /// <summary>
        /// The clear runs synchronously on the main grid's UI thread, and does nothing before the
        /// control has loaded.
        /// </summary>
        public void ClearDisplay()
        {
            if (!dataGridsAreInitialised || !displayIsLoaded)
                return;

            DataGridViewControl.Invoke(ClearDisplayOnUiThread);
        }

        /// <summary>
        /// The primary composite session is checked here and again inside the delegate, because it
        /// is read again there at a later time. Its Laps list is passed so rows can be matched to
        /// laps by position.
        /// </summary>
        public void SetDataSource(DataTable dataTableSource, bool forceHeaderRefresh, bool sessionIsLive)
        {
            if (!dataGridsAreInitialised || !displayIsLoaded || viewModel?.CompositeSessionContainerController?.PrimaryCompositeSession == null)
                return;

            DataGridViewControl.TryInvoke(() =>
            {
                var pcs = viewModel?.CompositeSessionContainerController?.PrimaryCompositeSession;
                if (pcs == null)
                    return;

                SetDataSourceOnUiThread(dataTableSource, forceHeaderRefresh, sessionIsLive, pcs.Laps);
            });
        }

        public void SetViewModel(ISummaryDisplayViewModel model)
        {
            viewModel = model;
        }

        /// <summary>
        /// Marshals to this control's UI thread and waits for the restyle to finish.
        /// </summary>
        public void UpdateStyleFromViewModel()
        {
            if (!dataGridsAreInitialised || !displayIsLoaded)
                return;

            Invoke(UpdateStyleFromViewModelOnUiThread);
        }
        #endregion

        #region UI-thread helpers
        /// <summary>
        /// DataSource is cleared before Rows.Clear, because clearing the rows of a data-bound grid
        /// throws. Emptying the header columns makes the next sync rebuild them, since their count
        /// no longer matches.
        /// </summary>
        private void ClearDisplayOnUiThread()
        {
            lock (lockDataTable)
            {
                dataTable = null;
                DataGridViewControl.DataSource = null;
                DataGridViewControl.Rows.Clear();
                DataGridViewControl.Columns.Clear();
                DataGridViewHeaderControl.Columns.Clear();
            }
        }

        /// <summary>
        /// The Scroll and ColumnWidthChanged handlers are detached and the scroll bars hidden while
        /// the table is rebound and widths restored. This keeps those changes from triggering a
        /// header sync for every column. Rows are matched to laps by index, up to whichever of the
        /// two counts is smaller.
        /// </summary>
        private void SetDataSourceOnUiThread(DataTable dataTableSource, bool forceHeaderRefresh, bool sessionIsLive, IReadOnlyList<Api.Data.ILap> laps)
        {
            lock (lockDataTable)
            {
                DataGridViewHeaderControl.SuspendLayout();
                DataGridViewControl.SuspendLayout();

                DataGridViewControl.Scroll -= HandleDataGridViewControlScroll;
                DataGridViewControl.ColumnWidthChanged -= HandleDataGridViewControlColumnWidthChanged;

                DataGridViewControl.ScrollBars = ScrollBars.None;
                // Clearing first drops the columns generated for the previous table, so the new
                // table's columns are generated fresh.
                DataGridViewControl.DataSource = null;

                dataTable = dataTableSource;

                DataGridViewControl.DataSource = dataTable;

                // Stored widths are applied by column position; columns past the stored list keep
                // their generated width.
                IList<int> widths = viewModel.ColumnWidths;
                int numberOfLaps = Math.Min(laps.Count, DataGridViewControl.RowCount);

                foreach (DataGridViewColumn column in DataGridViewControl.Columns)
                {
                    column.SortMode = DataGridViewColumnSortMode.NotSortable;

                    if (column.Index < widths.Count)
                        column.Width = widths[column.Index];

                    // Display hints travel in the table column's ExtendedProperties: HeaderText,
                    // Tag, ShowShading with its two colours, and per-lap RawValue_, Warning_ and
                    // Critical_ entries keyed by lap identifier.
                    if (dataTable.Columns.Contains(column.Name))
                    {
                        var tableColumn = dataTable.Columns[column.Name];

                        if (tableColumn.ExtendedProperties.Count > 0)
                        {
                            if (tableColumn.ExtendedProperties.ContainsKey("HeaderText"))
                                column.HeaderText = (string)tableColumn.ExtendedProperties["HeaderText"];

                            if (tableColumn.ExtendedProperties.ContainsKey("Tag"))
                                column.Tag = tableColumn.ExtendedProperties["Tag"];

                            // Each lap's raw value is scaled between the column's minimum and
                            // maximum into a 101-step gradient from the primary to the secondary
                            // colour.
                            if (tableColumn.ExtendedProperties.ContainsKey("ShowShading"))
                            {
                                var rowCurrentValues = new Dictionary<string, double>();
                                List<double> gradientProps = new List<double>(numberOfLaps);

                                foreach (var lap in laps)
                                {
                                    if (tableColumn.ExtendedProperties.ContainsKey("RawValue_" + lap.Identifier))
                                    {
                                        var value = (double)tableColumn.ExtendedProperties["RawValue_" + lap.Identifier];
                                        rowCurrentValues.Add(lap.Identifier, value);
                                        gradientProps.Add(value);
                                    }
                                }

                                // Shading needs at least two laps with raw values to form a range.
                                if (gradientProps.Count > 1)
                                {
                                    var primary = ColorTranslator.FromHtml((string)tableColumn.ExtendedProperties["ShadingPrimaryColour"]);
                                    var secondary = ColorTranslator.FromHtml((string)tableColumn.ExtendedProperties["ShadingSecondaryColour"]);
                                    const int step = 101; // to allow for possible NaN
                                    var gradient = GradientHelper.GenerateGradients(primary, secondary, step);

                                    gradientProps.GetMaxMinFromCollection(out double max, out double min);
                                    double lapRange = max - min;
                                    for (int laplistindex = 0; laplistindex < numberOfLaps; laplistindex++)
                                    {
                                        var lap = laps[laplistindex];
                                        if (rowCurrentValues.ContainsKey(lap.Identifier))
                                        {
                                            // Example: with min 10 and max 20, a value of 15 gives
                                            // (5/10)*100 = 50, so gradient[50]; the maximum maps
                                            // to 100. A negative result is clamped to 0.
                                            var index = (int)(((rowCurrentValues[lap.Identifier] - min) / lapRange) * (step - 1));
                                            if (index < 0) index = 0;

                                            DataGridViewControl.Rows[laplistindex].Cells[column.Index].Style.BackColor = gradient[index];
                                        }
                                    }
                                }
                            }

                            // Warnings are painted after shading, so DodgerBlue overrides the
                            // gradient colour.
                            for (int laplistindex = 0; laplistindex < numberOfLaps; laplistindex++)
                            {
                                var lap = laps[laplistindex];
                                if (tableColumn.ExtendedProperties.ContainsKey("Warning_" + lap.Identifier) &&
                                    (bool)tableColumn.ExtendedProperties["Warning_" + lap.Identifier])
                                {
                                    DataGridViewControl.Rows[laplistindex].Cells[column.Index].Style.BackColor = Color.DodgerBlue;
                                }
                            }

                            // Critical flags are painted last, so red wins over both shading and
                            // warnings.
                            for (int laplistindex = 0; laplistindex < numberOfLaps; laplistindex++)
                            {
                                var lap = laps[laplistindex];
                                if (tableColumn.ExtendedProperties.ContainsKey("Critical_" + lap.Identifier) &&
                                    (bool)tableColumn.ExtendedProperties["Critical_" + lap.Identifier])
                                {
                                    DataGridViewControl.Rows[laplistindex].Cells[column.Index].Style.BackColor = Color.Red;
                                }
                            }
                        }
                    }
                }

                // Runs after the Tags from the extended properties are applied, because header
                // grouping depends on them.
                SyncHeaderColumnHeaders(forceHeaderRefresh);

                DataGridViewControl.Scroll += HandleDataGridViewControlScroll;
                DataGridViewControl.ColumnWidthChanged += HandleDataGridViewControlColumnWidthChanged;
                DataGridViewControl.ScrollBars = ScrollBars.Both;

                // For a live session, the grid scrolls so the newest lap row is the first one
                // displayed.
                if (sessionIsLive && numberOfLaps > 1)
                {
                    SetFirstDisplayedScrollIndex(numberOfLaps - 1);
                }

                DataGridViewHeaderControl.ResumeLayout();
                DataGridViewControl.ResumeLayout();
            }

            // Auto size columns if required
            if (viewModel.ColumnWidths.Count == 0)
                DataGridViewControl.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);

            DataGridViewHeaderControl.Refresh();
            DataGridViewControl.Refresh();
        }

        /// <summary>
        /// The Font is replaced only when its family or size changes, which avoids a relayout on
        /// every style update. RowTemplate.Height applies to rows created afterwards, so existing
        /// rows keep their height until the next rebind.
        /// </summary>
        private void UpdateStyleFromViewModelOnUiThread()
        {
            if (viewModel == null)
                return;

            if (Font.FontFamily.Name != viewModel.GridTextFontFamily || Font.Size != viewModel.GridTextFontSize)
                Font = new Font(viewModel.GridTextFontFamily, viewModel.GridTextFontSize);

            DataGridViewHeaderControl.BackgroundColor = viewModel.BackgroundColor.ToDrawingColor();
            DataGridViewControl.BackgroundColor = viewModel.BackgroundColor.ToDrawingColor();
            DataGridViewControl.DefaultCellStyle.BackColor = ColorTranslator.FromHtml(viewModel.DefaultRowBackColourPrimary);
            DataGridViewControl.AlternatingRowsDefaultCellStyle.BackColor = ColorTranslator.FromHtml(viewModel.DefaultRowBackColourSecondary);
            DataGridViewControl.DefaultCellStyle.ForeColor = ColorTranslator.FromHtml(viewModel.DefaultRowTextColourPrimary);
            DataGridViewControl.AlternatingRowsDefaultCellStyle.ForeColor = ColorTranslator.FromHtml(viewModel.DefaultRowTextColourSecondary);
            DataGridViewControl.RowTemplate.Height = viewModel.RowHeight;

            DataGridViewHeaderControl.ColumnHeadersHeight = viewModel.DataGridColumnHeaderHeight;
            DataGridViewControl.ColumnHeadersHeight = viewModel.DataGridColumnHeaderHeight;
            DataGridViewHeaderControl.Height = viewModel.DataGridColumnHeaderHeight;
            // The main grid is placed directly below the header grid, overlapping it by two pixels
            // so their borders merge.
            DataGridViewControl.Top = viewModel.DataGridColumnHeaderHeight - 2;

            DataGridViewHeaderControl.ColumnHeadersDefaultCellStyle.BackColor = ColorTranslator.FromHtml(viewModel.DataGridColumnHeaderColour);
            DataGridViewControl.ColumnHeadersDefaultCellStyle.BackColor = ColorTranslator.FromHtml(viewModel.DataGridColumnHeaderColour);
            DataGridViewHeaderControl.ColumnHeadersDefaultCellStyle.ForeColor = ColorTranslator.FromHtml(viewModel.DataGridColumnHeaderTextColour);
            DataGridViewControl.ColumnHeadersDefaultCellStyle.ForeColor = ColorTranslator.FromHtml(viewModel.DataGridColumnHeaderTextColour);
            if (viewModel.ShowGrid)
            {
                DataGridViewControl.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            }
            else
            {
                // Hide the Grid by using the header border style so that there is a separator between the headers and the cells
                DataGridViewControl.CellBorderStyle = DataGridViewCellBorderStyle.None;
            }

            DataGridViewHeaderControl.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            DataGridViewControl.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            DataGridViewControl.GridColor = ColorTranslator.FromHtml(viewModel.GridColour);
            DataGridViewHeaderControl.GridColor = ColorTranslator.FromHtml(viewModel.GridColour);

            // The ShowGrid and lap-column visibility settings may have changed, and both affect
            // the header offsets, so the headers are re-synced.
            SyncHeaderColumnHeaders(false);
            DataGridViewHeaderControl.Refresh();
            DataGridViewControl.Refresh();
        }
        #endregion
    }
}
