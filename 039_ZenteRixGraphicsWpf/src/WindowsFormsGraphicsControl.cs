/*
 * Windows Forms control that paints a front buffer and passes mouse and drag-and-drop input to an
 * IGraphicsInteraction, converting every position with the pixels-per-DIP factor. When the front
 * buffer raises Invalidated, a flag is set and the control invalidates itself; the next paint
 * passes that flag to the buffer and then clears it. Mouse-button handlers store each state they
 * create, so the next press or release can copy the states of buttons it does not report. Mouse
 * and drag handlers do nothing when Interaction is null. The control also maps GraphicsCursor
 * values to Windows Forms cursors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZenteRix.Api.Model;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Extensions;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Platform.Presentation.Wpf.WindowsForms;
using ZenteRix.Graphics.Wpf.Interaction;
using ZenteRix.Graphics.Wpf.Properties;


namespace ZenteRix.Graphics.Wpf
{
    internal partial class WindowsFormsGraphicsControl : DragDropControlBase, IInteractiveGraphicsLayer
    {
        /// <summary>
        /// The custom cursors are shared by all instances and are built from resource bytes only
        /// the first time Swap or Zoom is requested.
        /// </summary>
        private static readonly Lazy<Cursor> SwapCursor = new Lazy<Cursor>(() => new Cursor(new MemoryStream(Properties.Resources.SwapCursor)));
        private static readonly Lazy<Cursor> ZoomCursor = new Lazy<Cursor>(() => new Cursor(new MemoryStream(Properties.Resources.ZoomCursor)));

        /// <summary>
        /// This factor is used in every client-to-graphics coordinate conversion in this control.
        /// </summary>
        private readonly double pixelsPerDip;

        private IGraphicsFrontBufferWindowsForms frontBuffer;
        /// <summary>
        /// Holds the last button state, so the next button event can fill in the buttons it does
        /// not report.
        /// </summary>
        private IGraphicsMouseButtonEventState prevMouseButtonEventState;
        /// <summary>
        /// Set when the front buffer is invalidated and cleared after the next paint, so several
        /// invalidations before one paint cause only one Invalidate call.
        /// </summary>
        private bool updateGraphics;

        public WindowsFormsGraphicsControl(double pixelsPerDip)
        {
            this.pixelsPerDip = pixelsPerDip;

            InitializeComponent();

            // With UserPaint, Opaque and AllPaintingInWmPaint set, the control paints itself
            // inside OnPaint and its background is not painted separately.
            SetStyle(ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint, true);
            UpdateStyles();

            // Alpha 191 out of 255 makes the label partly see-through over the graphics; it stays
            // hidden until ShowDebugInfo is set.
            debugInfo.BackColor = Color.FromArgb(191, Color.Green);
            debugInfo.Visible = false;
        }

        public string DebugInfo
        {
            get => debugInfo.Text;
            set => debugInfo.Text = value;
        }

        public IGraphicsFrontBufferWindowsForms FrontBuffer
        {
            get => frontBuffer;
            set
            {
                // Setting the same buffer again returns early, so the handler is never subscribed
                // twice.
                if (frontBuffer == value)
                {
                    return;
                }
                var prevFrontBuffer = frontBuffer;
                if (prevFrontBuffer != null)
                {
                    prevFrontBuffer.Invalidated -= OnFrontBufferInvalidated;
                }
                frontBuffer = value;
                var newFrontBuffer = frontBuffer;
                if (newFrontBuffer != null)
                {
                    newFrontBuffer.Invalidated += OnFrontBufferInvalidated;
                }
            }
        }

        public IGraphicsInteraction Interaction { get; set; }

        public bool IsActive { get; set; }

        public bool ShowDebugInfo
        {
            get => debugInfo.Visible;
            set => debugInfo.Visible = value;
        }

        public void Draw(Action<IGraphics> drawAction, ClientDetails clientDetails)
        {
            // FrontBuffer must already be set; the drawing itself is delegated to the buffer.
            FrontBuffer.DrawInteractiveGraphics(drawAction, clientDetails);
        }

        public void SetCursor(GraphicsCursor cursor)
        {
            // A GraphicsCursor value without a case leaves the current cursor unchanged.
            switch (cursor)
            {
                case GraphicsCursor.AppStarting:
                    Cursor = Cursors.AppStarting;
                    break;
                case GraphicsCursor.Arrow:
                    Cursor = Cursors.Arrow;
                    break;
                case GraphicsCursor.Cross:
                    Cursor = Cursors.Cross;
                    break;
                case GraphicsCursor.Hand:
                    Cursor = Cursors.Hand;
                    break;
                case GraphicsCursor.Help:
                    Cursor = Cursors.Help;
                    break;
                case GraphicsCursor.IBeam:
                    Cursor = Cursors.IBeam;
                    break;
                case GraphicsCursor.No:
                    Cursor = Cursors.No;
                    break;
                case GraphicsCursor.Normal:
                    Cursor = Cursors.Default;
                    break;
                case GraphicsCursor.PanEast:
                    Cursor = Cursors.PanEast;
                    break;
                case GraphicsCursor.PanNorth:
                    Cursor = Cursors.PanNorth;
                    break;
                case GraphicsCursor.PanNorthEast:
                    Cursor = Cursors.PanNE;
                    break;
                case GraphicsCursor.PanNorthWest:
                    Cursor = Cursors.PanNW;
                    break;
                case GraphicsCursor.PanSouth:
                    Cursor = Cursors.PanSouth;
                    break;
                case GraphicsCursor.PanSouthEast:
                    Cursor = Cursors.PanSE;
                    break;
                case GraphicsCursor.PanSouthWest:
                    Cursor = Cursors.PanSW;
                    break;
                case GraphicsCursor.PanWest:
                    Cursor = Cursors.PanWest;
                    break;
                case GraphicsCursor.SizeHorizontally:
                    Cursor = Cursors.NoMoveHoriz;
                    break;
                case GraphicsCursor.SizeAll:
                    Cursor = Cursors.SizeAll;
                    break;
                case GraphicsCursor.SizeNorthEastSouthWest:
                    Cursor = Cursors.SizeNESW;
                    break;
                case GraphicsCursor.SizeNorthSouth:
                    Cursor = Cursors.SizeNS;
                    break;
                case GraphicsCursor.SizeNorthWestSouthEast:
                    Cursor = Cursors.SizeNWSE;
                    break;
                case GraphicsCursor.SizeWestEast:
                    Cursor = Cursors.SizeWE;
                    break;
                case GraphicsCursor.Swap:
                    Cursor = SwapCursor.Value;
                    break;
                case GraphicsCursor.UpArrow:
                    Cursor = Cursors.UpArrow;
                    break;
                case GraphicsCursor.Wait:
                    Cursor = Cursors.WaitCursor;
                    break;
                case GraphicsCursor.Zoom:
                    Cursor = ZoomCursor.Value;
                    break;
            }
        }

        protected override IReadOnlyList<ParameterSetModel> GetParameterSetModelsToDragBasedOnClick(int x, int y)
        {
            if (Interaction == null)
            {
                return null;
            }
            // x and y are client pixels, and they are converted before the interaction looks up
            // what can be dragged.
            var point = new System.Drawing.Point(x, y).ToWindows(pixelsPerDip);
            return Interaction.GetDragParameters(point);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            // The first type in DroppableDataTypes that the data contains wins, and only that type
            // is delivered.
            var droppableDataTypes = Interaction?.DroppableDataTypes;
            if (droppableDataTypes == null)
            {
                return;
            }
            foreach (var type in droppableDataTypes)
            {
                if (e.Data.GetDataPresent(type))
                {
                    // DragEventArgs coordinates are in screen space, so they go through
                    // PointToClient before scaling.
                    var point = new System.Drawing.Point(e.X, e.Y);
                    var location = PointToClient(point).ToWindows(pixelsPerDip);
                    var data = e.Data.GetData(type);
                    Interaction.OnDrop(location, type, data);
                    return;
                }
            }
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            var droppableDataTypes = Interaction?.DroppableDataTypes;
            if (droppableDataTypes == null)
            {
                return;
            }
            foreach (var type in droppableDataTypes)
            {
                if (e.Data.GetDataPresent(type))
                {
                    var point = new Point(e.X, e.Y);
                    var location = PointToClient(point).ToWindows(pixelsPerDip);
                    var data = e.Data.GetData(type);
                    // If none of the types is present, Effect is left as it was.
                    e.Effect = ToDragDropEffects(Interaction.CanDrop(location, type, data));
                    return;
                }
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
            // Only the event subscription is removed; the buffer reference is kept.
            var front = frontBuffer;
            if (front != null)
            {
                front.Invalidated -= OnFrontBufferInvalidated;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (Interaction == null)
            {
                return;
            }
            // The state is stored before it is dispatched, so the matching release can copy the
            // states of the other buttons from it.
            var state = MouseEventStateFactory.CreateMouseButtonEventState(pixelsPerDip, this, e, true, prevMouseButtonEventState);
            prevMouseButtonEventState = state;
            Interaction.OnMouseDown(state);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            if (Interaction != null)
            {
                var state = MouseEventStateFactory.CreateMouseEnterLeaveEventState(pixelsPerDip, this);
                Interaction.OnMouseEnter(state);
            }

            // Focus is taken even when Interaction is null, as long as the layer is active.
            if (IsActive && !Focused)
            {
                Focus();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (Interaction == null)
            {
                return;
            }
            var state = MouseEventStateFactory.CreateMouseEnterLeaveEventState(pixelsPerDip, this);
            Interaction.OnMouseLeave(state);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Interaction == null)
            {
                return;
            }
            // A move event is built with isMousePressed true, so any button it reports reads
            // Pressed.
            var state = MouseEventStateFactory.CreateMouseEventState(pixelsPerDip, this, e);
            Interaction.OnMouseMove(state);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (Interaction == null)
            {
                return;
            }
            var state = MouseEventStateFactory.CreateMouseButtonEventState(pixelsPerDip, this, e, false, prevMouseButtonEventState);
            prevMouseButtonEventState = state;
            Interaction.OnMouseUp(state);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (Interaction == null)
            {
                return;
            }
            var state = MouseEventStateFactory.CreateMouseWheelEventState(pixelsPerDip, this, e);
            Interaction.OnMouseWheel(state);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (DesignMode)
            {
                base.OnPaint(e);
                return;
            }
            // The flag tells the buffer whether its content changed since the last paint; a
            // repaint without a prior invalidation passes false. Clearing the flag afterwards lets
            // the next invalidation trigger a repaint again.
            frontBuffer?.Paint(e.Graphics, e.ClipRectangle.ToGraphics(), updateGraphics);
            updateGraphics = false;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Outside the designer nothing happens here, because OnPaint covers the whole clip
            // area.
            if (DesignMode)
            {
                base.OnPaintBackground(e);
            }
        }

        protected override bool ShouldStartDrag(int x, int y)
        {
            if (Interaction == null)
            {
                return false;
            }
            var point = new System.Drawing.Point(x, y).ToWindows(pixelsPerDip);
            // The drag identifier is passed together with the converted point, so the interaction
            // can decide whether a drag may start.
            var dragIdentifier = DragIdentifier;
            return Interaction.CanDragParameters(point, dragIdentifier);
        }

        private static DragDropEffects ToDragDropEffects(System.Windows.DragDropEffects effects)
        {
            // A direct cast, which relies on the WPF and Windows Forms enums using the same
            // numeric values.
            return (DragDropEffects)effects;
        }

        private void OnFrontBufferInvalidated(object sender, EventArgs eventArgs)
        {
            // If we're already queued for an update, skip out now.
            if (updateGraphics)
            {
                return;
            }
            updateGraphics = true;

            Invalidate();
        }
    }
}
