/*
 * Renders a list of parameter display items as a grid of rows and columns using Win32 GDI calls,
 * picks a font size and grid shape that fit the control, and turns clicks and drags on cells into
 * events and parameter set models. Public calls, resizes and mouse input only enqueue work on the
 * nested NumericControlUpdater. Its processors call back into the Process methods, which update
 * shared fields such as the item list, the longest strings and the display properties. Those
 * methods recalculate the font and grid when needed and then enqueue a redraw. A redraw sets
 * redrawRequestedViaWorkQueue and invalidates the control; OnPaint paints only when that flag is
 * set and always reports completion, so the queue can start the next redraw. PaintControl also
 * rebuilds the cell rectangles that the click and drag hit tests read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using FontStyle = System.Drawing.FontStyle;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Status;
using ZenteRix.Api.Work;
using ZenteRix.Platform.Presentation.Wpf.WindowsForms;
using ZenteRix.Plugins.Controls;
using ZenteRix.Plugins.Controls.Helpers;
using ZenteRix.Plugins.NumericDisplay.Models;
using static ZenteRix.Plugins.NumericDisplay.Models.DisplayOptions;
using static ZenteRix.Plugins.NumericDisplay.Models.StructHelper;
using ZenteRix.Plugins.NumericDisplay.Properties;

namespace ZenteRix.Plugins.NumericDisplay.Control
{
    /// <summary>
    /// The main control window that renders the component
    /// </summary>
    public partial class NumericControl : DragDropControlBase, INumericControl
    {
        /// <summary>
        /// The up/down and warning/critical indicators are squares whose side is this fraction of
        /// the row height; e.g. a 23-pixel row gives (int)(23 × 0.6) = 13 pixels.
        /// </summary>
        private const double IndicatorUpDownRowHeightMultiplier = 0.6;
        /// <summary>
        /// Measured in the selected font to get the text height that CalculateRowHeight uses for
        /// every row.
        /// </summary>
        private const string StringToTestHeight = "!1'qp*_A@";

        /// <summary>
        /// Owns the work queue; every public update, resize and mouse event is routed through it
        /// instead of being handled at once.
        /// </summary>
        private readonly NumericControlUpdater numericControlUpdater;

        #region Private Fields
        private readonly Bitmap bitmapValueChangedDown;
        private readonly Bitmap bitmapValueChangedUp;
        /// <summary>
        /// Cell bounds keyed by item instance identifier. PaintControl clears and refills it on
        /// each paint, so the click and drag hit tests match the last painted layout. It is the
        /// dictionary object held by the resolved INumericDisplayVariables.
        /// </summary>
        private readonly Dictionary<Guid, Rectangle> displayItemLocationRectangles;
        /// <summary>
        /// Items in paint order: PaintControl fills the first column from top to bottom before
        /// moving to the next. It is the list object held by the resolved INumericDisplayVariables.
        /// </summary>
        private readonly List<ParameterDisplayItem> displayItems;
        private readonly ILogger logger;
        /// <summary>
        /// Longest name, description, value and units strings; their measured widths set the column
        /// widths and the cell width used when fitting the grid.
        /// </summary>
        private LargestStrings longestDisplayStrings;
        /// <summary>
        /// Pixel widths of each text column at the chosen font. CalculateColumnWidths fills them,
        /// and PaintControl uses them to step x and to right-align text.
        /// </summary>
        private ColumnWidths colWidths;
        private bool disposed;
        /// <summary>
        /// GDI colour values passed to CreateSolidBrush and SetBkColor, converted from the property
        /// strings in ProcessUpdateDisplayPropertiesWork.
        /// </summary>
        private uint colourBackground;
        private uint colourBackgroundAlternative;
        private bool colourBackgroundUseParameterColour;
        private bool colourBackgroundUseWarningCritical;
        private uint colourCritical;
        private uint colourGrid;
        private uint colourSelectedBackground;
        private uint colourSelectedForeground;
        private uint colourWarning;
        /// <summary>
        /// The single text colour is held as an int and passed to SetTextColor without the cast the
        /// uint colours need.
        /// </summary>
        private int colourAllText;
        private string fontFamilyName;
        /// <summary>
        /// Font size used when useFixedSizeFont is set; it is also the size looked up when no grid
        /// layout fits.
        /// </summary>
        private float fixedFontSize;
        private Font fontText;
        /// <summary>
        /// Row height in pixels at the chosen font, including item padding and the grid line when
        /// the grid is shown.
        /// </summary>
        private int gridRowHeight;
        /// <summary>
        /// Width of one cell before column padding, taken from the chosen grid layout.
        /// </summary>
        private int gridCellWidth;
        private int indicatorSize;
        private int gridNumColumns;
        private int gridNumRows;
        /// <summary>
        /// True when only the value column is shown (see ProcessUpdateDisplayPropertiesWork);
        /// right-aligned values then line up on the control's right edge instead of the value
        /// column.
        /// </summary>
        private bool isDisplayInValueOnlyMode;
        private ParameterTextAlignmentOptions valueAlignment;
        private ParameterTextAlignmentOptions nameAlignment;
        private Thickness paddingDisplayBorder;
        private Thickness paddingDisplayItem;
        private bool selectedItemsUseParameterForegroundColour;
        private bool showCriticalIndicator;
        private bool showDescription;
        private bool showDownIndicator;
        private bool showGrid;
        private bool showName;
        private bool showStatusIndicator;
        private bool showUnits;
        private bool showUpIndicator;
        private bool showValue;
        private bool showWarningIndicator;
        private bool useCriticalTextColour;
        private bool useFixedSizeFont;
        private bool useSingleTextColour;
        private bool useWarningTextColour;
        private int paddingColumns;
        /// <summary>
        /// Starts true, so only the background is painted until a font and grid calculation
        /// succeeds. It is set again whenever items, sizes or strings make the current layout
        /// stale.
        /// </summary>
        private bool fontAndGridSizeCalculationRequired = true;
        /// <summary>
        /// ProcessRedrawWork sets it just before invalidating; OnPaint paints only while it is set,
        /// and OnRedrawComplete clears it.
        /// </summary>
        private bool redrawRequestedViaWorkQueue;
        #endregion Private Fields

        /// <summary>
        /// The constructor for the <see cref="NumericControl"/> class
        /// </summary>
        /// <param name="componentResolver"></param>
        public NumericControl(IComponentResolver componentResolver)
        {
            // The logger is resolved with the control's name passed as a parameter.
            this.logger = componentResolver.Resolve<ILogger>(new Parameter<string>(nameof(NumericControl)));

            // by default (e.g. when first created)...
            this.BackColor = Color.Black;
            //set the control to double buffered to allow the control
            //to update the text and the graph independently without flicker.
            DoubleBuffered = true;
            // Opaque stops WinForms from erasing the background before OnPaint, so every paint
            // must fill the whole client area itself, which both paint paths do through
            // PaintBackground. UserPaint and AllPaintingInWmPaint keep all drawing in OnPaint.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
            this.UpdateStyles();

            // The item list and the cell rectangle dictionary come from this resolved object
            // rather than being created here.
            var numericDisplayVariables = componentResolver.Resolve<INumericDisplayVariables>();

            this.displayItemLocationRectangles = numericDisplayVariables.DisplayItemLocationRectangles;
            this.displayItems = numericDisplayVariables.DisplayItems;
            this.colWidths = new ColumnWidths();
            // Arrow images drawn with GDI+ after the GDI pass of PaintControl, scaled to
            // indicatorSize.
            this.bitmapValueChangedUp = Resources.ChangeUp_512x512;
            this.bitmapValueChangedDown = Resources.ChangeDown_512x512;
            // Created last, after the collections that its queued work reaches through the Process
            // methods have been assigned.
            this.numericControlUpdater = new NumericControlUpdater(this, componentResolver, nameof(NumericControlUpdater));
        }

        #region Events And Event Handlers
        /// <summary>
        /// The event that is raised if the user clicks on a parameter
        /// </summary>
        public event EventHandler<ClickArgs> ParameterClicked;
        #endregion Events And Event Handlers

        #region Public Methods
        /// <summary>
        /// Capture the whole of the numeric display to an image file with the supplied path.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="signalBus"></param>
        /// <param name="filePath"></param>
        public void CaptureDisplayToImage(ILogger logger, ISignalBus signalBus, string filePath)
        {
            // The bitmap matches the client area and is disposed when the method returns. Only the
            // save is inside the try, so errors from creating or drawing the bitmap reach the
            // caller.
            using var bitmap = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
            this.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            try
            {
                bitmap.Save(filePath);
                // On success the path is reported to the status bus and also written to the log.
                signalBus.SendStatusMessage($"Numeric Display : Capture saved to {filePath}", StatusMessageState.Info);
                logger.Information($"Numeric Display : Capture saved to {filePath}");
            }
            catch (Exception ex)
            {
                // The status message points the user to the log, where the full exception text is
                // written.
                signalBus.SendStatusMessage(
                    $"Numeric Display : Error saving capture to {filePath}, please see the log file for more details.",
                    StatusMessageState.Error);
                logger.Error($"Numeric Display : Error saving capture to {filePath}, exception was : {ex}");
            }
        }

        /// <summary>
        /// Clear the display
        /// </summary>
        public void ClearDisplay()
        {
            // Clearing runs as queued work, so the display empties only when the queue processes
            // it.
            this.numericControlUpdater.EnqueueClearDisplayWork();
        }

        /// <summary>
        /// Update the control with the new <see cref="ParameterDisplayItem"/>s
        /// </summary>
        /// <param name="newDisplayItems"></param>
        public void UpdateDisplay(Dictionary<Guid, ParameterDisplayItem> newDisplayItems)
        {
            // The dictionary is queued as given; its values become the new item list when
            // ProcessUpdateDisplayWork runs.
            this.numericControlUpdater.EnqueueUpdateDisplayWork(newDisplayItems);
        }

        /// <summary>
        /// Update the control with the new display properties
        /// </summary>
        /// <param name="newDisplayProperties"></param>
        public void UpdateDisplayProperties(DisplayProperties newDisplayProperties)
        {
            // Queued; the properties take effect, and the layout is recalculated, only when the
            // queue processes the work.
            this.numericControlUpdater.EnqueueUpdateDisplayPropertiesWork(newDisplayProperties);
        }

        /// <summary>
        /// Updates the control with the new longest strings
        /// </summary>
        /// <param name="newLongestDisplayStrings"></param>
        public void UpdateLongestStrings(LargestStrings newLongestDisplayStrings)
        {
            // Queued; the new strings change the column widths only after
            // ProcessUpdateLongestStringsWork recalculates the layout.
            this.numericControlUpdater.EnqueueUpdateLongestStringsWork(newLongestDisplayStrings);
        }

        #endregion Public Methods

        #region Protected Methods
        /// <inheritdoc />
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // A resize queues a redraw here straight away. The SizeChanged handler also requests
            // the throttled layout recalculation, which queues its own redraw if it succeeds.
            this.numericControlUpdater.EnqueueRedrawWork();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The disposed flag limits the managed clean-up to the first Dispose call;
            // base.Dispose still runs on every call.
            if (!this.disposed)
            {
                this.disposed = true;
                if (disposing)
                {
                    // Handlers are removed and the updater is disposed only when disposing is
                    // true, not on the finalizer path.
                    UnsubscribeFromEvents();
                    this.numericControlUpdater.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The method to call to paint the control with the new data
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // OnRedrawComplete is not called on this path, so the flag and the queue's
            // long-running redraw state are left unchanged for the queued redraw to use.
            if (!this.redrawRequestedViaWorkQueue)
            {
                // If redraw was not queued up here, it means that the redraw path has been invoked independently from the work queue
                // this can happen when the control requires a redraw as a result of Windows GUI events like moving the control,
                // or changing the scroll position of the containing window. In this frequently we should not accept an immediate
                // redraw - this can be expensive and may require multiple 'back to back' re-draws. We pass it to the queue and let
                // the queue do a consolidated redraw with throttling to smooth things out.
                this.numericControlUpdater.EnqueueRedrawWork();
                return;
            }

            var displayHeight = ClientRectangle.Height;
            var displayWidth = ClientRectangle.Width;

            // A zero-sized client area paints nothing but still ends the redraw, so the queue is
            // not left waiting.
            if (displayHeight <= 0 || displayWidth <= 0)
            {
                OnRedrawComplete();
                return;
            }

            // Until a layout has been calculated, only the background is filled. The finally
            // reports completion even if a GDI call throws.
            if (this.displayItems == null || this.fontAndGridSizeCalculationRequired)
            {
                try
                {
                    // PaintBackground works on the raw device context, so the handle is taken from
                    // Graphics and released before completion is signalled.
                    var hdc = e.Graphics.GetHdc();
                    PaintBackground(hdc, displayWidth, displayHeight);
                    e.Graphics.ReleaseHdc(hdc);
                }
                finally
                {
                    OnRedrawComplete();
                }

                return;
            }

            try
            {
                // Every path through OnPaint that found the flag set ends with OnRedrawComplete,
                // which clears the flag and tells the queue that the redraw is done.
                PaintControl(displayHeight, displayWidth, e.Graphics);
            }
            finally
            {
                OnRedrawComplete();
            }
        }

        /// <inheritdoc />
        protected override bool ShouldStartDrag(int x, int y)
        {
            // With no items nothing can be dragged; a null list also returns false, because the
            // null-conditional result is not true.
            if (this.displayItems?.Any() != true)
            {
                return false;
            }

            return ProcessShouldStartDrag(x, y);
        }

        /// <summary>
        /// Actually determines whether the drag event has actually <see cref="ParameterDisplayItem"/>s
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private bool ProcessShouldStartDrag(int x, int y)
        {
            // Get the displayItem that was clicked on
            foreach (var displayItemRect in this.displayItemLocationRectangles)
            {
                // The first cell that contains the point decides. A drag starts only if that
                // cell's item is selected, and the loop stops at that cell either way; a point
                // outside every cell returns false.
                if (displayItemRect.Value.IsLocationInsideRectangle(x, y, out var _))
                {
                    // Found the rectangle, if it is not currently selected, then it's not draggable
                    if (this.displayItems.FirstOrDefault(p => p.InstanceIdentifier == displayItemRect.Key)
                        .IsSelected == true)
                    {
                        return true;
                    }

                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the list of cloned parameter set models to drag for a press at (x, y). The list
        /// is empty when there are no items or no cell matches.
        /// </summary>
        protected override IReadOnlyList<ParameterSetModel> GetParameterSetModelsToDragBasedOnClick(int x, int y)
        {
            var parameterSetModels = new List<ParameterSetModel>();

            if (this.displayItems.Count == 0)
            {
                return parameterSetModels;
            }

            // Get the displayItem that was clicked on
            foreach (var displayItemRect in this.displayItemLocationRectangles)
            {
                // isInBorder reports whether the point lies on the cell's border; it matters only
                // for unselected items below.
                if (!displayItemRect.Value.IsLocationInsideRectangle(x, y, out var isInBorder))
                {
                    continue;
                }

                var displayItem = this.displayItems.FirstOrDefault(p => p.InstanceIdentifier == displayItemRect.Key);
                // An item whose identifier is Guid.Empty counts as no match, and the search moves
                // on.
                if (displayItem.InstanceIdentifier == Guid.Empty)
                {
                    continue;
                }

                // Pressing on any selected item drags every selected item in list order, not just
                // the one under the pointer.
                if (displayItem.IsSelected == true)
                {
                    parameterSetModels.AddRange(
                        this.displayItems.Where(p => p.IsSelected)
                            .Select(p => p.ParameterSetModel.Clone()));
                    break;
                }

                // An unselected item is dragged alone, and only when it is pressed inside its
                // border; a press on the border of an unselected item returns an empty list.
                if (!isInBorder)
                {
                    parameterSetModels.Add(displayItem.ParameterSetModel.Clone());
                }
                break;
            }

            return parameterSetModels;
        }

        /// <summary>
        /// Each handler added here has a matching removal in UnsubscribeFromEvents, which Dispose
        /// calls.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            this.SizeChanged += HandleNumericControlSizeChanged;
            // MouseDown feeds the single-click path, and MouseDoubleClick queues a separate item
            // with doubleClick set.
            this.MouseDown += HandleNumericControlMouseClick;
            this.MouseDoubleClick += HandleNumericControlMouseDoubleClick;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            this.SizeChanged -= HandleNumericControlSizeChanged;
            this.MouseDown -= HandleNumericControlMouseClick;
            this.MouseDoubleClick -= HandleNumericControlMouseDoubleClick;
        }
        #endregion Protected Methods

        #region Internal Methods/Properties
        /// <summary>
        /// While true, queued redraw work is discarded by IsBusyDiscardFilter instead of being run.
        /// </summary>
        internal bool IsBusy { get; private set; }

        internal void SetShouldUpdate(bool update)
        {
            // Forwards the flag to the updater's ShouldUpdate property, which is defined in its
            // base class.
            this.numericControlUpdater.ShouldUpdate = update;
        }

        internal void SetIsBusy(bool isBusy)
        {
            IsBusy = isBusy;
        }
        #endregion Internal Methods/Properties

        #region Private Methods
        /// <summary>
        /// Routes all work for the parent through one work queue. Each kind of work has its own id,
        /// an Enqueue method and a processor that calls back into a Process method of the parent.
        /// </summary>
        private class NumericControlUpdater : WorkQueueUpdateableBase
        {
            private readonly NumericControl parent;
            private readonly IWorkThrottler workThrottler;

            internal NumericControlUpdater(NumericControl numericControl, IComponentResolver componentResolver, string updateableName = null) : base(componentResolver, updateableName)
            {
                this.parent = numericControl;

                var workThrottlerFactory = componentResolver.Resolve<IWorkThrottlerFactory>();
                // The throttler is created with a 200 ms span and is attached only to the
                // update-control processor below.
                this.workThrottler = workThrottlerFactory.CreateWorkThrottler(TimeSpan.FromMilliseconds(200));

                InitialiseUpdateable(true);
            }

            protected override void OnDisposeManagedResources()
            {
                // Queued work is cancelled before the base disposal runs.
                CancelWorkQueues(true);
                base.OnDisposeManagedResources();
            }

            protected override void OnRegisterProcessors()
            {
                // Work to update the control to include any new information because of
                // size or font changes
                WorkQueue.AddDispatcherProcessor(UpdateControlWorkId, _ =>
                    {
                        this.parent.ProcessUpdateControlWork();
                    }, this.workThrottler,
                    concurrencyMode: ConcurrencyMode.Exclusively);

                // Work to process a mouse click on the control
                WorkQueue.AddTaskPoolProcessor<int, int, bool>(MouseClickWorkId, (_, x, y, doubleClick) =>
                {
                    this.parent.ProcessMouseClickWork(x, y, doubleClick);
                }, concurrencyMode: ConcurrencyMode.Exclusively, processingMode: ProcessingMode.Exclusively);

                // Work to clear the display control
                WorkQueue.AddProcessor(ClearDisplayWorkId, _ =>
                {
                    this.parent.ProcessClearDisplayWork();
                }, concurrencyMode: ConcurrencyMode.Exclusively, processingMode: ProcessingMode.Immediately);

                // Work to update the display with the new values
                WorkQueue.AddTaskPoolProcessor<Dictionary<Guid, ParameterDisplayItem>>(UpdateDisplayWorkId,
                    (_, displayItems) => { this.parent.ProcessUpdateDisplayWork(displayItems); },
                    processingMode: ProcessingMode.Exclusively, concurrencyMode: ConcurrencyMode.Exclusively);

                // Work to update the display control about a change in the longest strings
                WorkQueue.AddTaskPoolProcessor<LargestStrings>(UpdateLongestStringsWorkId,
                    (_, strings) => { this.parent.ProcessUpdateLongestStringsWork(strings); },
                    processingMode: ProcessingMode.Exclusively, concurrencyMode: ConcurrencyMode.Exclusively);

                // Work to update the display control with new properties
                WorkQueue.AddTaskPoolProcessor<DisplayProperties>(UpdateDisplayPropertiesWorkId, (_, properties) =>
                    {
                        this.parent.ProcessUpdateDisplayPropertiesWork(properties);
                    }, processingMode: ProcessingMode.Exclusively,
                    concurrencyMode: ConcurrencyMode.Exclusively);

                // Work to perform the actual re-draw of the control
                WorkQueue.AddLongRunningProcessor(RedrawWorkId, _ =>
                {
                    this.parent.ProcessRedrawWork();
                }, _ => IsBusyDiscardFilter(), processingMode: ProcessingMode.Exclusively,
                    concurrencyMode: ConcurrencyMode.Exclusively);
            }

            internal void EnqueueClearDisplayWork()
            {
                WorkQueue.Enqueue(ClearDisplayWorkId);
            }

            internal void EnqueueMouseClickWork(int x, int y, bool doubleClick)
            {
                WorkQueue.Enqueue(MouseClickWorkId, x, y, doubleClick);
            }

            internal void EnqueueUpdateDisplayWork(Dictionary<Guid, ParameterDisplayItem> displayItems)
            {
                WorkQueue.Enqueue(UpdateDisplayWorkId, displayItems);
            }

            internal void EnqueueUpdateLongestStringsWork(LargestStrings longestStrings)
            {
                WorkQueue.Enqueue(UpdateLongestStringsWorkId, longestStrings);
            }

            internal void EnqueueUpdateDisplayPropertiesWork(DisplayProperties properties)
            {
                WorkQueue.Enqueue(UpdateDisplayPropertiesWorkId, properties);
            }

            internal void EnqueueRedrawWork()
            {
                WorkQueue.Enqueue(RedrawWorkId);
            }

            /// <summary>
            /// Called once for each redraw that ProcessRedrawWork started; the parent does this
            /// through its own OnRedrawComplete.
            /// </summary>
            internal void OnRedrawComplete()
            {
                WorkQueue.LongRunningWorkCompleted(RedrawWorkId);
            }

            /// <summary>
            /// Queues the layout recalculation; the SizeChanged handler uses it.
            /// </summary>
            internal void RequestUpdate()
            {
                WorkQueue.Enqueue(UpdateControlWorkId);
            }

            /// <summary>
            /// Returns Discard for redraw items while the parent's IsBusy is set, and Accept
            /// otherwise.
            /// </summary>
            private ProcessorFilterResult IsBusyDiscardFilter()
            {
                return this.parent.IsBusy ? ProcessorFilterResult.Discard : ProcessorFilterResult.Accept;
            }

            /// <summary>
            /// Each id must be used both when registering a processor and when enqueueing its work.
            /// As static readonly fields they are generated once and shared by every updater
            /// instance.
            /// </summary>
            private static readonly Guid MouseClickWorkId = Guid.NewGuid();
            private static readonly Guid ClearDisplayWorkId = Guid.NewGuid();
            private static readonly Guid UpdateControlWorkId = Guid.NewGuid();
            private static readonly Guid UpdateDisplayWorkId = Guid.NewGuid();
            private static readonly Guid UpdateLongestStringsWorkId = Guid.NewGuid();
            private static readonly Guid UpdateDisplayPropertiesWorkId = Guid.NewGuid();
            private static readonly Guid RedrawWorkId = Guid.NewGuid();
        }

        private void HandleNumericControlMouseClick(object sender, MouseEventArgs e)
        {
            // e.X and e.Y are client coordinates, the same space as the stored cell rectangles.
            this.numericControlUpdater.EnqueueMouseClickWork(e.X, e.Y, false);
        }

        private void HandleNumericControlMouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.numericControlUpdater.EnqueueMouseClickWork(e.X, e.Y, true);
        }

        private void HandleNumericControlSizeChanged(object sender, EventArgs e)
        {
            // Queues the layout recalculation, which is separate from the redraw that
            // OnSizeChanged queues.
            this.numericControlUpdater.RequestUpdate();
        }

        private CellSizingData CalculateCellSize(IntPtr hdc, float fontSizeTemp, int requiredRowPaddingX)
        {
            // Measures one candidate font size. The font is selected into the device context for
            // measuring, then the previous font is restored and the new handle and Font are
            // disposed.
            var fontText = new Font(this.fontFamilyName, fontSizeTemp, FontStyle.Regular);
            var hf = fontText.ToHfont();
            var dcFont = GdiHelper.SelectObject(hdc, hf);
            // Row width depends on the row height because the indicator columns are sized from it.
            var rowHeightTemp = CalculateRowHeight(hdc);
            var rowWidthTemp = CalculateRowWidth(hdc, requiredRowPaddingX, rowHeightTemp);
            GdiHelper.SelectObject(hdc, dcFont);
            GdiHelper.DeleteObject(hf);
            fontText.Dispose();

            var cellSizingData = new CellSizingData()
            {
                FontSize = fontSizeTemp,
                RowHeight = rowHeightTemp,
                RowWidth = rowWidthTemp
            };

            return cellSizingData;
        }

        /// <summary>
        /// Calculates the minimum padding required between row items in pixels. Called when row data or display property is updated.
        /// </summary>
        private int CalculateRequiredRowWidthPadding()
        {
            // Each shown column group adds one item-padding width (left plus right); warning and
            // critical indicators count once together, as do up and down. E.g. left 2 and right 3
            // with name, value and units shown gives 3 × 5 = 15 pixels.
            var size = 0.0;
            var paddingLeftRight = this.paddingDisplayItem.Left + this.paddingDisplayItem.Right;

            if (this.showCriticalIndicator || this.showWarningIndicator)
            {
                size += paddingLeftRight;
            }

            if (this.showName)
            {
                size += paddingLeftRight;
            }

            if (this.showDescription)
            {
                size += paddingLeftRight;
            }

            if (this.showStatusIndicator)
            {
                size += paddingLeftRight;
            }

            if (this.showValue)
            {
                size += paddingLeftRight;
            }

            if (this.showDownIndicator || this.showUpIndicator)
            {
                size += paddingLeftRight;
            }

            if (this.showUnits)
            {
                size += paddingLeftRight;
            }

            // The sum is built as a double because Thickness sides are doubles, and it is
            // truncated only at the end.
            return (int)size;
        }

        /// <summary>
        /// Chooses the font size and grid shape, then sets fontText, the grid counts, the cell
        /// width, the row height, the indicator size and the column widths. When data is missing or
        /// no columns are chosen, it returns false with the flag set; an exception is logged and
        /// returns false without touching the flag.
        /// </summary>
        private bool TryCalculateFontAndGridSizes()
        {
            try
            {
                // calculations can not be made until all needed data is available
                if (!IsFontAndGridSizeCalculationPossible(out var displayHeight, out var displayWidth))
                {
                    this.fontAndGridSizeCalculationRequired = true;
                    return false;
                }

                // Padding is the same for every font size, so it is computed once before the loop.
                var requiredRowPaddingX = CalculateRequiredRowWidthPadding();

                var sizingData = new List<CellSizingData>();
                // CreateGraphics supplies a device context for measuring, because this runs
                // outside a paint.
                using (var dc = CreateGraphics())
                {
                    var hdc = dc.GetHdc();

                    // A fixed font gives a single candidate. Otherwise every whole size from 1 to
                    // 199 points is measured in ascending order, and
                    // GenerateOptimalGridConfiguration relies on that order when it stops at the
                    // first size that does not fit.
                    if (this.useFixedSizeFont)
                    {
                        var fixedFontCellSizingData =
                            CalculateCellSize(hdc, this.fixedFontSize, requiredRowPaddingX);
                        sizingData.Add(fixedFontCellSizingData);
                    }
                    else
                    {
                        for (var fontSizeTemp = 1f; fontSizeTemp < 200; fontSizeTemp++)
                        {
                            var cellSizingData = CalculateCellSize(hdc, fontSizeTemp, requiredRowPaddingX);
                            sizingData.Add(cellSizingData);
                        }
                    }

                    // Picks the largest fitting font and, among layouts with the same font, the
                    // fewest columns.
                    var gridSizingData = GenerateOptimalGridConfiguration(sizingData, displayHeight, displayWidth);
                    // Zero columns means no layout was chosen; the flag stays set, so a later
                    // update tries again.
                    if (gridSizingData.ColumnCount == 0)
                    {
                        this.fontAndGridSizeCalculationRequired = true;
                        return false;
                    }

                    // The chosen font is kept for painting; PaintControl creates a GDI handle from
                    // it on every paint.
                    this.fontText = new Font(this.fontFamilyName, gridSizingData.FontSize, FontStyle.Regular);
                    this.gridNumRows = gridSizingData.RowCount;
                    this.gridNumColumns = gridSizingData.ColumnCount;
                    this.gridCellWidth = gridSizingData.RowWidth;
                    var hf = this.fontText.ToHfont();
                    var dcFont = GdiHelper.SelectObject(hdc, hf);
                    // Row height is measured again with the chosen font rather than copied from
                    // the sizing data.
                    this.gridRowHeight = CalculateRowHeight(hdc);
                    // E.g. a row height of 23 gives (int)13.8 = 13 pixels.
                    this.indicatorSize = (int)(this.gridRowHeight *
                                               IndicatorUpDownRowHeightMultiplier);

                    //Function requires the font to be selected to gets the text dimensions.
                    CalculateColumnWidths(hdc);

                    GdiHelper.SelectObject(hdc, dcFont);
                    GdiHelper.DeleteObject(hf);
                    // Releases the device context taken above before the Graphics is disposed.
                    dc.ReleaseHdc();
                }

                // Cleared only after every layout field has been set.
                this.fontAndGridSizeCalculationRequired = false;
            }
            catch (Exception e)
            {
                this.logger.Error("Error occurred calculating font and grid size.", e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The function works out the size of each column of text. Based on the longest strings seen.
        /// </summary>
        private void CalculateColumnWidths(IntPtr hdc)
        {
            // One Size is reused for every measurement; each branch reads its width right after
            // GetTextExtentPoint fills it.
            var textSize = new Size(0, 0);

            //Name column
            if (string.IsNullOrEmpty(this.longestDisplayStrings.DisplayName))
            {
                this.colWidths.DisplayNameWidth = 0;
            }
            else
            {
                GdiHelper.GetTextExtentPoint(hdc, this.longestDisplayStrings.DisplayName,
                    this.longestDisplayStrings.DisplayName.Length, ref textSize);
                this.colWidths.DisplayNameWidth = textSize.Width;
            }

            //Description column
            if (string.IsNullOrEmpty(this.longestDisplayStrings.DisplayDescription))
            {
                this.colWidths.DisplayDescriptionWidth = 0;
            }
            else
            {
                GdiHelper.GetTextExtentPoint(hdc, this.longestDisplayStrings.DisplayDescription,
                    this.longestDisplayStrings.DisplayDescription.Length, ref textSize);
                this.colWidths.DisplayDescriptionWidth = textSize.Width;
            }

            //Value column
            if (string.IsNullOrEmpty(this.longestDisplayStrings.DisplayValue))
            {
                this.colWidths.DisplayValueWidth = 0;
            }
            else
            {
                GdiHelper.GetTextExtentPoint(hdc, this.longestDisplayStrings.DisplayValue,
                    this.longestDisplayStrings.DisplayValue.Length, ref textSize);
                this.colWidths.DisplayValueWidth = textSize.Width;
            }

            //Units column
            if (string.IsNullOrEmpty(this.longestDisplayStrings.DisplayUnits))
            {
                this.colWidths.DisplayUnitsWidth = 0;
            }
            else
            {
                GdiHelper.GetTextExtentPoint(hdc, this.longestDisplayStrings.DisplayUnits,
                    this.longestDisplayStrings.DisplayUnits.Length, ref textSize);
                this.colWidths.DisplayUnitsWidth = textSize.Width;
            }

            //Status Indicator column
            GdiHelper.GetTextExtentPoint(hdc, "=", 1, ref textSize);
            this.colWidths.DisplaySampleStatusWidth = textSize.Width;
        }


        /// <summary>
        /// The function works out the height of the row based on the font and padding used
        /// </summary>
        private int CalculateRowHeight(IntPtr hdc)
        {
            // Height is the sample text height plus top and bottom item padding rounded up to
            // even, plus one pixel for the grid line when the grid is shown. E.g. text 16 with
            // padding 3 and 2 gives 5, rounded up to 6, so 22, or 23 with the grid.
            var textSize = new Size(0, 0);
            GdiHelper.GetTextExtentPoint(hdc, StringToTestHeight,
                StringToTestHeight.Length, ref textSize);

            var paddingTopBot = (int)this.paddingDisplayItem.Top + (int)this.paddingDisplayItem.Bottom;
            if (paddingTopBot % 2 != 0)
            {
                paddingTopBot++;
            }

            var rowHeightTemp = textSize.Height + paddingTopBot;
            if (this.showGrid)
            {
                rowHeightTemp++; //for the grid line
            }

            return rowHeightTemp;
        }


        /// <summary>
        /// Width of one cell at the currently selected font: the required padding, plus the
        /// measured longest string of each shown text column, the '=' width for status, and one
        /// indicator width for each shown indicator group. The indicator width is 0.6 of the row
        /// height rounded up to even; e.g. 23 gives 13, which becomes 14.
        /// </summary>
        private int CalculateRowWidth(IntPtr hdc, int requiredRowPaddingX, int rowHeightTemp)
        {
            var textSize = new Size(0, 0);
            var rowWidthTemp = requiredRowPaddingX;

            if (this.showName)
            {
                GdiHelper.GetTextExtentPoint(hdc, this.longestDisplayStrings.DisplayName,
                    this.longestDisplayStrings.DisplayName.Length, ref textSize);
                rowWidthTemp += textSize.Width;
            }

            if (this.showDescription)
            {
                GdiHelper.GetTextExtentPoint(hdc, this.longestDisplayStrings.DisplayDescription,
                    this.longestDisplayStrings.DisplayDescription.Length, ref textSize);
                rowWidthTemp += textSize.Width;
            }

            if (this.showStatusIndicator)
            {
                GdiHelper.GetTextExtentPoint(hdc, "=", 1, ref textSize);
                rowWidthTemp += textSize.Width;
            }

            if (this.showValue)
            {
                GdiHelper.GetTextExtentPoint(hdc, this.longestDisplayStrings.DisplayValue,
                    this.longestDisplayStrings.DisplayValue.Length, ref textSize);
                rowWidthTemp += textSize.Width;
            }

            if (this.showUnits)
            {
                GdiHelper.GetTextExtentPoint(hdc, this.longestDisplayStrings.DisplayUnits,
                    this.longestDisplayStrings.DisplayUnits.Length, ref textSize);
                rowWidthTemp += textSize.Width;
            }

            if (this.showCriticalIndicator || this.showWarningIndicator)
            {
                //Need to calculate the correct location of the indicator, as a multiple of the line height.
                int indicatorSizeTemp = (int)(rowHeightTemp *
                                              IndicatorUpDownRowHeightMultiplier);
                if (indicatorSizeTemp % 2 != 0)
                {
                    indicatorSizeTemp++;
                }

                rowWidthTemp += indicatorSizeTemp;
            }

            if (this.showUpIndicator || this.showDownIndicator)
            {
                int upDownIndicatorSizeTemp = (int)(rowHeightTemp *
                                                    IndicatorUpDownRowHeightMultiplier);
                if (upDownIndicatorSizeTemp % 2 != 0)
                {
                    upDownIndicatorSizeTemp++;
                }

                rowWidthTemp += upDownIndicatorSizeTemp;
            }

            return rowWidthTemp;
        }

        /// <summary>
        /// Tries every grid of 1 to 19 columns and 1 to totalDisplayItems rows that holds all the
        /// items. For each grid it walks the candidate fonts until the grid's height or width
        /// overflows the display. Widths include border padding, one pixel per inner grid line and
        /// twice paddingColumns for each extra column.
        /// </summary>
        private GridSizingData GenerateOptimalGridConfiguration(List<CellSizingData> sizingData,
            int displayHeight, int displayWidth)
        {
            var totalDisplayItems = this.displayItems.Count;

            //Work out options.

            var optionData = new List<GridSizingData>();
            for (var numberOfColumns = 1; numberOfColumns < 20; numberOfColumns++) // no more than 20 columns
            {
                for (var numberOfRows = 1; numberOfRows <= totalDisplayItems; numberOfRows++)
                {
                    // Grids with fewer cells than items are skipped; e.g. 10 items allow 1×10, 2×5
                    // and 3×4, but not 3×3.
                    if (numberOfRows * numberOfColumns < totalDisplayItems)
                    {
                        continue;
                    }

                    // The break assumes sizingData is in ascending font order, so once one size
                    // overflows every later one is skipped.
                    foreach (var cellSizingData in sizingData)
                    {
                        // E.g. 2 columns × 5 rows, row height 20 and width 150, border padding 4
                        // on every side, grid shown, paddingColumns 3: height 8 + 100 = 108, width
                        // 300 + 8 + 1 + 6 = 315.
                        int tempHeight = (int)(this.paddingDisplayBorder.Top +
                                               this.paddingDisplayBorder.Bottom);
                        tempHeight += cellSizingData.RowHeight * numberOfRows;
                        var tempWidth = cellSizingData.RowWidth * numberOfColumns;
                        tempWidth += (int)this.paddingDisplayBorder.Left;
                        tempWidth += (int)this.paddingDisplayBorder.Right;
                        if (this.showGrid)
                        {
                            tempWidth += (numberOfColumns - 1);
                        }

                        if (numberOfColumns > 1)
                        {
                            tempWidth += ((numberOfColumns - 1) * (this.paddingColumns * 2));
                        }

                        if (tempHeight > displayHeight)
                        {
                            break;
                        }

                        if (tempWidth > displayWidth)
                        {
                            break;
                        }

                        var gridSizingData = new GridSizingData()
                        {
                            FontSize = cellSizingData.FontSize,
                            RowHeight = cellSizingData.RowHeight,
                            RowWidth = cellSizingData.RowWidth,
                            ColumnCount = numberOfColumns,
                            RowCount = numberOfRows
                        };

                        optionData.Add(gridSizingData);
                    }
                }
            }

            // When nothing fits, a single column holding all items at the fixed font size is used
            // even though it overflows. First throws if no candidate has exactly that size, and
            // TryCalculateFontAndGridSizes catches and logs the exception.
            if (optionData.Count == 0)
            {
                //this means we can not fit the items onto the screen, nothing we can do so default to as close to previous settings as possible...
                CellSizingData cellSizingData =
                    sizingData.First(p => p.FontSize == this.fixedFontSize);

                var gridSizingData = new GridSizingData()
                {
                    FontSize = this.fixedFontSize,
                    RowHeight = cellSizingData.RowHeight,
                    RowWidth = cellSizingData.RowWidth,
                    ColumnCount = 1,
                    RowCount = this.displayItems.Count
                };

                optionData.Add(gridSizingData);
            }

            //Sort the data based on font size, and then number of columns, then pick the first...
            var gridSizing = optionData.OrderByDescending(p => p.FontSize)
                .ThenBy(p => p.ColumnCount)
                .FirstOrDefault();

            return gridSizing;
        }

        /// <summary>
        /// This function will check if we have enough data to be able to perform
        /// the font size and grid size calculation.
        /// </summary>
        /// <returns>True if we can perform the calculation.</returns>
        private bool IsFontAndGridSizeCalculationPossible(out int displayHeight, out int displayWidth)
        {
            // ClientSize has the same width and height as the ClientRectangle that OnPaint reads.
            displayWidth = ClientSize.Width;
            displayHeight = ClientSize.Height;

            if (displayWidth <= 0 || displayHeight <= 0)
            {
                return false;
            }

            if (this.displayItems == null || this.displayItems.Count <= 0)
            {
                return false;
            }

            // The layout needs the longest strings, but it is blocked only when both the name and
            // the value are null.
            if (this.longestDisplayStrings.DisplayName == null && this.longestDisplayStrings.DisplayValue == null)
            {
                this.fontAndGridSizeCalculationRequired = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Fills the given area with the background colour through GDI, then deletes the region and
        /// the brush.
        /// </summary>
        private void PaintBackground(IntPtr displayHdc, int displayWidth, int displayHeight)
        {
            var backgroundRegion =
                GdiHelper.CreateRectRgn(0, 0, displayWidth, displayHeight);
            var backgroundBrush = GdiHelper.CreateSolidBrush(this.colourBackground);
            GdiHelper.FillRgn(displayHdc, backgroundRegion, backgroundBrush);
            GdiHelper.DeleteObject(backgroundRegion);
            GdiHelper.DeleteObject(backgroundBrush);
        }

        /// <summary>
        /// Paints all items in one GDI pass on the raw device context and records each item's cell
        /// rectangle. It then releases the context and draws the up/down arrow bitmaps with GDI+.
        /// It needs a completed layout, which OnPaint checks through
        /// fontAndGridSizeCalculationRequired.
        /// </summary>
        private void PaintControl(int displayHeight, int displayWidth, Graphics graphics)
        {
            var displayHdc = graphics.GetHdc();
            var hf = this.fontText.ToHfont();
            var dcFont = GdiHelper.SelectObject(displayHdc, hf);

            // These brushes are created once per paint and deleted at the end; only the
            // parameter-colour brush is created and deleted per item.
            var backgroundBrush = GdiHelper.CreateSolidBrush(this.colourBackground);
            var backgroundAlternateBrush = GdiHelper.CreateSolidBrush(this.colourBackgroundAlternative);
            var gridBrush = GdiHelper.CreateSolidBrush(this.colourGrid);
            var selectedBgBrush = GdiHelper.CreateSolidBrush(this.colourSelectedBackground);
            var selectedFgBrush = GdiHelper.CreateSolidBrush(this.colourSelectedForeground);
            var criticalBrush = GdiHelper.CreateSolidBrush(this.colourCritical);
            var warningBrush = GdiHelper.CreateSolidBrush(this.colourWarning);

            //First, draw the background colour for the whole control.
            PaintBackground(displayHdc, displayWidth, displayHeight);

            //2 lists of points for painting the up/down value change indicators.
            var upIndicatorPoints = new List<Point>();
            var downIndicatorPoints = new List<Point>();

            var textSize = new Size(0, 0);

            var paddingLeftRight = (int)this.paddingDisplayItem.Left + (int)this.paddingDisplayItem.Right;

            // We draw display items column by column
            bool moreThanOneLargeColumn = this.gridNumColumns > 1;

            // Rectangles are rebuilt from scratch, so the hit tests see only the items drawn in
            // this paint.
            this.displayItemLocationRectangles.Clear();

            int displayItemIndex = 0;

            var xStart = (int)this.paddingDisplayBorder.Left;
            // Items run down each column; e.g. 7 items in 2 columns of 4 rows put items 0–3 in
            // column 1 and items 4–6 in column 2, leaving column 2's last row empty.
            for (var column = 1; column <= this.gridNumColumns; column++)
            {
                // Column padding is added once to the first column when there are several columns,
                // and twice to each later one; e.g. cell 150, paddingColumns 4 and 3 columns give
                // widths 154, 158 and 158.
                var columnWidthFull = this.gridCellWidth;
                if ((column == 1) & moreThanOneLargeColumn)
                {
                    columnWidthFull += this.paddingColumns;
                }
                else if (column > 1)
                {
                    columnWidthFull += (2 * this.paddingColumns);
                }

                var yStart = (int)this.paddingDisplayBorder.Top;

                // Row shading alternates, starting again with the plain background at the top of
                // each column.
                var alternateBackground = false;
                for (var row = 1; row <= this.gridNumRows; row++)
                {
                    // Full-width row bands are painted only while the first column is drawn, so
                    // later columns sit on bands that are already painted. Their cells are filled
                    // again only in the selected, parameter-colour, warning or critical cases.
                    if (column == 1)
                    {
                        // paint the background color for all items in this row
                        var backgroundRowRegion =
                            GdiHelper.CreateRectRgn(0, yStart, displayWidth,
                                yStart + this.gridRowHeight);

                        if (alternateBackground)
                        {
                            GdiHelper.FillRgn(displayHdc, backgroundRowRegion, backgroundAlternateBrush);
                        }
                        else
                        {
                            GdiHelper.FillRgn(displayHdc, backgroundRowRegion, backgroundBrush);
                        }

                        GdiHelper.DeleteObject(backgroundRowRegion);
                    }

                    // The check comes after the band painting, so the first column paints its band
                    // before stopping; in later columns the remaining rows are left as they are.
                    if (displayItemIndex == this.displayItems.Count)
                    {
                        break; // we have drawn all our display items
                    }

                    var displayItem = this.displayItems[displayItemIndex];
                    displayItemIndex++;

                    // calculate the cell bounds and store in lookup table for use by e.g. mouse click event
                    var displayItemRect = new Rectangle(xStart, yStart, columnWidthFull, this.gridRowHeight);
                    this.displayItemLocationRectangles.Add(displayItem.InstanceIdentifier, displayItemRect);

                    // paint the background color for this item
                    var backgroundItemRegion =
                        GdiHelper.CreateRectRgn(displayItemRect.X, displayItemRect.Y, displayItemRect.X + displayItemRect.Width,
                            displayItemRect.Y + displayItemRect.Height);
                    // Background priority is selected, then parameter colour, then the row's plain
                    // or alternate colour; in the last case only the text background is set,
                    // because the band is already painted. Warning and critical then paint over
                    // any of these, critical last so it wins.
                    if (displayItem.IsSelected)
                    {
                        GdiHelper.SetBkColor(displayHdc, (int)this.colourSelectedBackground);
                        GdiHelper.FillRgn(displayHdc, backgroundItemRegion, selectedBgBrush);
                    }
                    else if (this.colourBackgroundUseParameterColour)
                    {
                        // The parameter colour serves both as the text background and as a
                        // per-item brush, which is deleted right after the fill.
                        GdiHelper.SetBkColor(displayHdc, displayItem.DisplayColour);
                        var backgroundBrush_ =
                            GdiHelper.CreateSolidBrush((uint)displayItem.DisplayColour);
                        GdiHelper.FillRgn(displayHdc, backgroundItemRegion, backgroundBrush_);
                        GdiHelper.DeleteObject(backgroundBrush_);
                    }
                    else
                    {
                        if (alternateBackground)
                        {
                            GdiHelper.SetBkColor(displayHdc, (int)this.colourBackgroundAlternative);
                        }
                        else
                        {
                            GdiHelper.SetBkColor(displayHdc, (int)this.colourBackground);
                        }
                    }

                    if (this.colourBackgroundUseWarningCritical)
                    {
                        if (displayItem.IsInWarningRange)
                        {
                            GdiHelper.SetBkColor(displayHdc, (int)this.colourWarning);
                            GdiHelper.FillRgn(displayHdc, backgroundItemRegion, warningBrush);
                        }

                        if (displayItem.IsInCriticalRange)
                        {
                            GdiHelper.SetBkColor(displayHdc, (int)this.colourCritical);
                            GdiHelper.FillRgn(displayHdc, backgroundItemRegion, criticalBrush);
                        }
                    }

                    GdiHelper.DeleteObject(backgroundItemRegion);

                    //Paint the bottom line for the row.
                    if (this.showGrid)
                    {
                        // The row's bottom line is its last pixel row, the extra pixel
                        // CalculateRowHeight adds when the grid is shown, and it spans the full
                        // control width.
                        var gridLineRegion = GdiHelper.CreateRectRgn(0, yStart + this.gridRowHeight-1,
                            displayWidth,
                            yStart + this.gridRowHeight);
                        GdiHelper.FillRgn(displayHdc, gridLineRegion, gridBrush);
                        GdiHelper.DeleteObject(gridLineRegion);
                    }

                    //Setup the text colour for the row.
                    if (this.useSingleTextColour)
                    {
                        GdiHelper.SetTextColor(displayHdc, this.colourAllText);
                    }
                    else
                    {
                        GdiHelper.SetTextColor(displayHdc, displayItem.DisplayColour);
                    }

                    if (displayItem.IsSelected && this.selectedItemsUseParameterForegroundColour)
                    {
                        GdiHelper.SetTextColor(displayHdc, displayItem.DisplayColour);
                    }
                    else if (displayItem.IsSelected)
                    {
                        //If the param name is not selected, then make sure it's set to the selected font colour.
                        GdiHelper.SetTextColor(displayHdc, (int)this.colourSelectedForeground);
                    }

                    if (this.useWarningTextColour & displayItem.IsInWarningRange)
                    {
                        GdiHelper.SetTextColor(displayHdc, (int)this.colourWarning);
                    }

                    if (this.useCriticalTextColour & displayItem.IsInCriticalRange)
                    {
                        GdiHelper.SetTextColor(displayHdc, (int)this.colourCritical);
                    }

                    // draw the row item content at the desired x
                    int xNew = xStart + (int)this.paddingDisplayItem.Left;
                    if (column > 1)
                    {
                        xNew += this.paddingColumns;
                    }

                    //Render the indicators
                    if (this.showWarningIndicator || this.showCriticalIndicator)
                    {
                        if (this.showCriticalIndicator && displayItem.IsInCriticalRange)
                        {
                            //Draw the indicator for item in critical range
                            var yIndicatorStart = yStart + ((this.gridRowHeight - this.indicatorSize) / 2);
                            var indicatorRegion = GdiHelper.CreateRectRgn(xNew, yIndicatorStart,
                                xNew + this.indicatorSize, yIndicatorStart + this.indicatorSize);
                            GdiHelper.FillRgn(displayHdc, indicatorRegion, criticalBrush);
                            GdiHelper.DeleteObject(indicatorRegion);
                        }
                        else if (this.showWarningIndicator && displayItem.IsInWarningRange)
                        {
                            //Draw the indicator for item in warning range range
                            var yIndicatorStart = yStart + ((this.gridRowHeight - this.indicatorSize) / 2);
                            var indicatorRegion = GdiHelper.CreateRectRgn(xNew, yIndicatorStart,
                                xNew + this.indicatorSize, yIndicatorStart + this.indicatorSize);
                            GdiHelper.FillRgn(displayHdc, indicatorRegion, warningBrush);
                            GdiHelper.DeleteObject(indicatorRegion);
                        }

                        xNew += (this.indicatorSize + paddingLeftRight);
                    }

                    //Now render the text...
                    if (this.showName)
                    {
                        //Name column...
                        if (displayItem.DisplayNameLength > 0)
                        {
                            // Any alignment other than Left right-aligns against the longest name
                            // width: the offset is that width minus this name's width.
                            if (this.nameAlignment == ParameterTextAlignmentOptions.Left)
                            {
                                GdiHelper.TextOut(displayHdc, xNew, yStart + (int)this.paddingDisplayItem.Top,
                                    displayItem.DisplayName, displayItem.DisplayNameLength);
                            }
                            else
                            {
                                //Calc diff size...
                                GdiHelper.GetTextExtentPoint(displayHdc, displayItem.DisplayName,
                                    displayItem.DisplayName.Length,
                                    ref textSize);
                                var diff = this.colWidths.DisplayNameWidth - textSize.Width;

                                //Render right aligned text
                                GdiHelper.TextOut(displayHdc, xNew + diff, yStart + (int)this.paddingDisplayItem.Top,
                                    displayItem.DisplayName, displayItem.DisplayNameLength);
                            }
                        }

                        xNew += (this.colWidths.DisplayNameWidth + paddingLeftRight);
                    } //end name

                    if (this.showDescription)
                    {
                        //Description column...
                        if (displayItem.DisplayDescriptionLength > 0)
                        {
                            GdiHelper.TextOut(displayHdc, xNew, yStart + (int)this.paddingDisplayItem.Top,
                                displayItem.DisplayDescription, displayItem.DisplayDescriptionLength);
                        }

                        xNew += (this.colWidths.DisplayDescriptionWidth + paddingLeftRight);
                    } //end desc

                    if (this.showStatusIndicator)
                    {
                        //Status Indicator column
                        if (displayItem.SampleStatusIndicatorLength > 0)
                        {
                            GdiHelper.TextOut(displayHdc, xNew, yStart + (int)this.paddingDisplayItem.Top,
                                displayItem.SampleStatusIndicator, displayItem.SampleStatusIndicatorLength);
                        }

                        xNew += (this.colWidths.DisplaySampleStatusWidth + paddingLeftRight);
                    }

                    if (this.showValue)
                    {
                        //Value column...
                        if (displayItem.FormattedValueLength > 0)
                        {
                            if (this.valueAlignment == ParameterTextAlignmentOptions.Left)
                            {
                                GdiHelper.TextOut(displayHdc, xNew, yStart + (int)this.paddingDisplayItem.Top,
                                    displayItem.FormattedValue, displayItem.FormattedValueLength);
                            }
                            else
                            {
                                // With only the value shown, right alignment uses the control's
                                // right edge less item padding and ignores the column position.
                                if (this.isDisplayInValueOnlyMode)
                                {
                                    //Calc diff size...
                                    GdiHelper.GetTextExtentPoint(displayHdc, displayItem.FormattedValue,
                                        displayItem.FormattedValue.Length,
                                        ref textSize);
                                    var diff = displayWidth - textSize.Width - paddingLeftRight;
                                    GdiHelper.TextOut(displayHdc, diff, yStart + (int)this.paddingDisplayItem.Top,
                                        displayItem.FormattedValue, displayItem.FormattedValueLength);
                                }
                                else
                                {
                                    //Calc diff size...
                                    GdiHelper.GetTextExtentPoint(displayHdc, displayItem.FormattedValue,
                                        displayItem.FormattedValue.Length,
                                        ref textSize);
                                    // Right-aligns within the value column; e.g. a column width of
                                    // 80 and a text width of 50 start the text 30 pixels in.
                                    var diff = this.colWidths.DisplayValueWidth - textSize.Width;

                                    GdiHelper.TextOut(displayHdc, xNew + diff,
                                        yStart + (int)this.paddingDisplayItem.Top,
                                        displayItem.FormattedValue, displayItem.FormattedValueLength);
                                }
                            }
                        }

                        xNew += (this.colWidths.DisplayValueWidth + paddingLeftRight);
                    }

                    //Now render the up/down indicators.
                    if (this.showUpIndicator || this.showDownIndicator)
                    {
                        // Arrow positions are collected now and drawn as GDI+ bitmaps after the
                        // device context has been released.
                        if (this.showUpIndicator && displayItem.CurrentValueIsAboveLast)
                        {
                            upIndicatorPoints.Add(new Point(xNew,
                                yStart + ((this.gridRowHeight - this.indicatorSize) / 2)));
                        }

                        if (this.showDownIndicator && displayItem.CurrentValueIsBelowLast)
                        {
                            downIndicatorPoints.Add(new Point(xNew,
                                yStart + ((this.gridRowHeight - this.indicatorSize) / 2)));
                        }

                        xNew += (this.indicatorSize + paddingLeftRight);
                    }

                    // Units is the last column, so xNew is not advanced after it.
                    if (this.showUnits && !string.IsNullOrEmpty(displayItem.DisplayUnits))
                    {
                        //Units column...
                        GdiHelper.TextOut(displayHdc, xNew, yStart + (int)this.paddingDisplayItem.Top,
                            displayItem.DisplayUnits, displayItem.DisplayUnitsLength);
                    }

                    // Shading toggles and y moves down one row only after an item has been drawn.
                    alternateBackground = !alternateBackground;
                    yStart += this.gridRowHeight;
                } //end for row

                // A one-pixel separator is drawn at the left edge of each column after the first,
                // over the full control height.
                if (this.showGrid && column > 1 && column < this.gridNumColumns+1)
                {
                    // draw the column separator
                    var gridLineRegion = GdiHelper.CreateRectRgn(xStart, 0, xStart+1, displayHeight);
                    GdiHelper.FillRgn(displayHdc, gridLineRegion, gridBrush);
                    GdiHelper.DeleteObject(gridLineRegion);
                }

                xStart += columnWidthFull;
            } //end for column

            //Free all the GDI objects.
            GdiHelper.DeleteObject(backgroundBrush);
            GdiHelper.DeleteObject(backgroundAlternateBrush);
            GdiHelper.DeleteObject(gridBrush);
            GdiHelper.DeleteObject(selectedBgBrush);
            GdiHelper.DeleteObject(selectedFgBrush);
            GdiHelper.DeleteObject(criticalBrush);
            GdiHelper.DeleteObject(warningBrush);
            // The original font is selected back before the created font handle is deleted.
            GdiHelper.SelectObject(displayHdc, dcFont);
            GdiHelper.DeleteObject(hf);

            // The context is released before the Graphics is used for DrawImage below.
            graphics.ReleaseHdc(displayHdc);

            //Paint the indicators up or down, need the dotnet version.
            foreach (var upPoint in upIndicatorPoints)
            {
                // Each bitmap is scaled to an indicatorSize square at its collected position.
                graphics.DrawImage(this.bitmapValueChangedUp, upPoint.X, upPoint.Y, this.indicatorSize,
                    this.indicatorSize);
            }

            foreach (var downPoint in downIndicatorPoints)
            {
                graphics.DrawImage(this.bitmapValueChangedDown, downPoint.X, downPoint.Y, this.indicatorSize,
                    this.indicatorSize);
            }
        }

        /// <summary>
        /// Ends a queued redraw by clearing the flag and telling the updater that the long-running
        /// redraw work is done. A call made while the flag is not set is logged as an error and
        /// does nothing else.
        /// </summary>
        private void OnRedrawComplete()
        {
            if (!this.redrawRequestedViaWorkQueue)
            {
                this.logger.Error($"Incorrect logic in {nameof(NumericControl)}, OnRedrawComplete should not be called if we have not manually requested the redraw on the update loop");
                return;
            }

            this.redrawRequestedViaWorkQueue = false;
            this.numericControlUpdater.OnRedrawComplete();
        }

        private void ProcessClearDisplayWork()
        {
            // Clears the shared list and forces a recalculation, so the queued redraw reaches
            // OnPaint's background-only path.
            this.displayItems.Clear();
            this.fontAndGridSizeCalculationRequired = true;
            this.numericControlUpdater.EnqueueRedrawWork();
        }

        /// <summary>
        /// Finds the cell under the point, skipping any cell where the point is outside or on the
        /// border, and raises ParameterClicked for the first match with that item's parent
        /// identifier.
        /// </summary>
        private void ProcessMouseClickWork(int x, int y, bool doubleClick)
        {
            if (this.displayItems == null || this.displayItems.Count == 0)
            {
                return;
            }

            // Get the displayItem that was clicked on
            foreach (var displayItemRect in this.displayItemLocationRectangles)
            {
                if (!displayItemRect.Value.IsLocationInsideRectangle(x, y, out var isInBorder) || isInBorder)
                {
                    continue;
                }

                // A rectangle whose key is no longer in the item list is passed over, e.g. when
                // the list has been replaced since the last paint.
                var index = this.displayItems.FindIndex(p=>p.InstanceIdentifier == displayItemRect.Key);
                if (index < 0)
                {
                    continue;
                }

                //Generate an event event for others to catch
                var args = new ClickArgs
                {
                    InstanceIdentifier = this.displayItems[index].ParentInstanceIdentifier,
                    CtrlKeyPressed = ModifierKeys == Keys.Control,
                    ShiftKeyPressed = ModifierKeys == Keys.Shift,
                    DoubleClick = doubleClick
                };

                // The event is raised while the queue processes the click, not from the mouse
                // handler.
                ParameterClicked?.Invoke(this, args);
                break;
            }
        }

        private void ProcessUpdateDisplayPropertiesWork(DisplayProperties newDisplayProperties)
        {
            //Pull the new values.

            this.nameAlignment = newDisplayProperties.NameAlignment;
            this.valueAlignment = newDisplayProperties.ValueAlignment;

            // BackColor takes the colour parsed as HTML, while the GDI fields get the helper's
            // uint form of the property strings.
            BackColor =
                ColorTranslator.FromHtml(newDisplayProperties.BackgroundColour);
            this.colourBackground =
                ColorConverterHelper.ConvertColourToUint(newDisplayProperties.BackgroundColour);
            this.colourBackgroundAlternative = ColorConverterHelper.ConvertColourToUint(
                newDisplayProperties.BackgroundColour);
            this.colourBackgroundUseWarningCritical = newDisplayProperties.BackgroundColourApplyCriticalWarning;
            this.colourBackgroundUseParameterColour = newDisplayProperties.BackgroundColourUseParameterColour;

            //Text colouring options
            this.useSingleTextColour = newDisplayProperties.UseSingleTextColour;
            this.useWarningTextColour = newDisplayProperties.UseWarningTextColour;
            this.useCriticalTextColour = newDisplayProperties.UseCriticalTextColour;
            this.colourAllText =
                ColorConverterHelper.ConvertColourToInt(newDisplayProperties.ParametersTextSingleColour);
            this.colourCritical =
                ColorConverterHelper.ConvertColourToUint(newDisplayProperties.ColourCritical);
            this.colourWarning =
                ColorConverterHelper.ConvertColourToUint(newDisplayProperties.ColourWarning);

            //Selected items
            this.colourSelectedBackground =
                ColorConverterHelper.ConvertColourToUint(
                    newDisplayProperties.SelectedItemsBackgroundColour);
            this.colourSelectedForeground =
                ColorConverterHelper.ConvertColourToUint(
                    newDisplayProperties.SelectedItemsForegroundColour);
            this.selectedItemsUseParameterForegroundColour =
                newDisplayProperties.SelectedItemsUseParameterForegroundColour;

            //Columns
            this.showName = newDisplayProperties.ShowName;
            this.showDescription = newDisplayProperties.ShowDescription;
            this.showStatusIndicator =
                newDisplayProperties.ShowStatusIndicator;
            this.showValue = newDisplayProperties.ShowValue;
            this.showUnits = newDisplayProperties.ShowUnits;

            //Displayed indicators
            this.showCriticalIndicator =
                newDisplayProperties.ShowCriticalIndicator;
            this.showWarningIndicator =
                newDisplayProperties.ShowWarningIndicator;
            this.showUpIndicator = newDisplayProperties.ShowUpIndicator;
            this.showDownIndicator = newDisplayProperties.ShowDownIndicator;

            //Font
            this.useFixedSizeFont = newDisplayProperties.UseFixedSizeFont;
            this.fixedFontSize = newDisplayProperties.FixedFontSize;

            //Grid lines
            this.showGrid = newDisplayProperties.DisplayShowGrid;
            this.colourGrid =
                ColorConverterHelper.ConvertColourToUint(
                    newDisplayProperties.DisplayGridColour);

            //Control properties
            this.paddingColumns = newDisplayProperties.PaddingColumns;
            this.paddingDisplayBorder = newDisplayProperties.PaddingDisplayBorder;
            this.paddingDisplayItem = newDisplayProperties.PaddingDisplayItem;

            // Value-only mode needs the value column shown and none of the critical, warning,
            // name, status, units, up or down columns.
            this.isDisplayInValueOnlyMode = false;
            if (this.showValue && !this.showCriticalIndicator && !this.showWarningIndicator && !this.showName &&
                !this.showStatusIndicator && !this.showUnits && !this.showUpIndicator && !this.showDownIndicator)
            {
                this.isDisplayInValueOnlyMode = true;
            }

            //Finally the font must be processed after all other command get read...
            this.fontFamilyName = newDisplayProperties.TextFontFamily;

            // A redraw follows only a successful recalculation; otherwise the layout stays pending
            // until the next update.
            if (TryCalculateFontAndGridSizes())
            {
                this.numericControlUpdater.EnqueueRedrawWork();
            }
        }

        /// <summary>
        /// Marks the coming paint as the one the queue asked for and has the control repaint on its own thread; the
        /// paint reports the end of the redraw back to the queue. A control with no window yet gets no paint, so the
        /// redraw ends at once.
        /// </summary>
        private void ProcessRedrawWork()
        {
            this.redrawRequestedViaWorkQueue = true;
            // The flag is set before this check so that OnRedrawComplete, called on either path,
            // finds it set.
            if (!IsHandleCreated || IsDisposed)
            {
                OnRedrawComplete();
                return;
            }

            // BeginInvoke posts Invalidate to the control's thread without waiting; the resulting
            // OnPaint sees the flag and paints.
            BeginInvoke(new Action(Invalidate));
        }

        private void ProcessUpdateControlWork()
        {
            // The same recalculate-then-redraw step that the property and string updates use.
            if (TryCalculateFontAndGridSizes())
            {
                this.numericControlUpdater.EnqueueRedrawWork();
            }
        }

        private void ProcessUpdateDisplayWork(Dictionary<Guid, ParameterDisplayItem> newDisplayItems)
        {
            // A change in item count forces a layout recalculation, while the same count keeps the
            // layout and only redraws; e.g. going from 5 items to 6 recalculates, but 5 new values
            // for 5 items only redraw.
            var count = this.displayItems.Count;
            if (count != newDisplayItems.Count)
            {
                this.fontAndGridSizeCalculationRequired = true;
            }

            if (count != 0)
            {
                this.displayItems.Clear();
            }

            // Items are taken in the dictionary's enumeration order, which becomes the paint
            // order.
            this.displayItems.AddRange(newDisplayItems.Values);
            var updateSuccessful = true;

            // The flag may still be set from an earlier failure, in which case the calculation is
            // retried here.
            if (this.fontAndGridSizeCalculationRequired)
            {
                updateSuccessful = TryCalculateFontAndGridSizes();
            }

            if (updateSuccessful)
            {
                this.numericControlUpdater.EnqueueRedrawWork();
            }
        }

        private void ProcessUpdateLongestStringsWork(LargestStrings newLongestDisplayStrings)
        {
            // Stored before the recalculation, because the column widths and the cell width are
            // measured from these strings.
            this.longestDisplayStrings = newLongestDisplayStrings;
            if (TryCalculateFontAndGridSizes())
            {
                this.numericControlUpdater.EnqueueRedrawWork();
            }
        }

        #endregion Private Methods
    }
}
