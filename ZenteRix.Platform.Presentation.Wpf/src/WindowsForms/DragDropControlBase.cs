using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ZenteRix.Api.Model;

namespace ZenteRix.Platform.Presentation.Wpf.WindowsForms
{
    /// <summary>
    /// A Windows Forms control that starts a parameter drag: a left-button press where
    /// <see cref="ShouldStartDrag"/> allows it, followed by a move past the system drag size, drags the
    /// parameters that <see cref="GetParameterSetModelsToDragBasedOnClick"/> gives for the pressed point, as
    /// <see cref="DraggedParameters"/> from <see cref="DragIdentifier"/>. Parameters dragged from another display
    /// are taken and told through <see cref="ParametersDropped"/>. The handlers are attached on creation
    /// (<see cref="SubscribeToEvents"/>) and detached by <see cref="UnsubscribeFromEvents"/>.
    /// </summary>
    public abstract class DragDropControlBase : UserControl
    {
        private Point? dragStart;

        protected DragDropControlBase()
        {
            AllowDrop = true;
            SubscribeToEvents();
        }

        /// <summary>
        /// Parameters dragged from another display were dropped on the control.
        /// </summary>
        public event EventHandler<DraggedParametersEventArgs> ParametersDropped;

        /// <summary>
        /// The identifier of the display the drag comes from, put into the drag payload.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Guid DragIdentifier { get; set; }

        protected abstract IReadOnlyList<ParameterSetModel> GetParameterSetModelsToDragBasedOnClick(int x, int y);

        protected abstract bool ShouldStartDrag(int x, int y);

        protected virtual void SubscribeToEvents()
        {
            MouseDown += HandleMouseDown;
            MouseMove += HandleMouseMove;
            MouseUp += HandleMouseUp;
            DragOver += HandleDragOver;
            DragDrop += HandleDragDrop;
        }

        protected virtual void UnsubscribeFromEvents()
        {
            MouseDown -= HandleMouseDown;
            MouseMove -= HandleMouseMove;
            MouseUp -= HandleMouseUp;
            DragOver -= HandleDragOver;
            DragDrop -= HandleDragDrop;
        }

        private void HandleMouseDown(object sender, MouseEventArgs e)
        {
            dragStart = e.Button == MouseButtons.Left && ShouldStartDrag(e.X, e.Y) ? e.Location : null;
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStart == null || (e.Button & MouseButtons.Left) == 0)
            {
                return;
            }

            var start = dragStart.Value;
            var dragSize = SystemInformation.DragSize;
            var dragBox = new Rectangle(start.X - dragSize.Width / 2, start.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height);
            if (dragBox.Contains(e.Location))
            {
                return;
            }

            dragStart = null;
            var parameters = GetParameterSetModelsToDragBasedOnClick(start.X, start.Y);
            if (parameters != null && parameters.Count > 0)
            {
                DoDragDrop(new DraggedParameters(DragIdentifier, parameters), DragDropEffects.Copy);
            }
        }

        private void HandleMouseUp(object sender, MouseEventArgs e)
        {
            dragStart = null;
        }

        private void HandleDragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(typeof(DraggedParameters)) is DraggedParameters dragged && dragged.SourceDisplayIdentifier != DragIdentifier)
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        private void HandleDragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(typeof(DraggedParameters)) is DraggedParameters dragged && dragged.SourceDisplayIdentifier != DragIdentifier)
            {
                ParametersDropped?.Invoke(this, new DraggedParametersEventArgs(dragged.ParameterSetModels));
            }
        }
    }
}
