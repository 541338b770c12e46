/*
 * Handles mouse input and drag-drop for the dashboard's graphics surface. It offers nothing to
 * drag, accepts no drops, and reacts only to a right-button release by raising
 * ContextMenuRequested. The factory returns a new, independent instance on each call.
 */
using ZenteRix.Api.Model;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.PCUDash.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZenteRix.Plugins.PCUDash.Services
{
    internal sealed class PcuDashGraphicsInteraction : IPcuDashGraphicsInteraction
    {
        public Type[] DroppableDataTypes { get; } = Array.Empty<Type>();

        public bool CanDragParameters(Point point,
            Guid identifier)
        {
            return false;
        }

        public DragDropEffects CanDrop(Point point,
            Type dataType,
            object data)
        {
            // default(DragDropEffects) is DragDropEffects.None, so every drop is refused whatever
            // the data.
            return default;
        }

        public IReadOnlyList<ParameterSetModel> GetDragParameters(Point point)
        {
            return Array.Empty<ParameterSetModel>();
        }

        public void OnDrop(Point point,
            Type dataType,
            object data)
        {
        }

        public void OnMouseDown(IGraphicsMouseButtonEventState mouseButtonState)
        {
        }

        public void OnMouseEnter(IGraphicsMouseEventState mouseState)
        {
        }

        public void OnMouseLeave(IGraphicsMouseEventState mouseState)
        {
        }

        public void OnMouseMove(IGraphicsMouseEventState mouseState)
        {
        }

        public void OnMouseUp(IGraphicsMouseButtonEventState mouseButtonState)
        {
            // Only a right-button release counts. Handlers receive true as the argument, and
            // nothing happens when none is attached.
            if (mouseButtonState.ChangedButton == GraphicsMouseButton.Right)
            {
                this.ContextMenuRequested?.Invoke(this, true);
            }
        }

        public void OnMouseWheel(IGraphicsMouseWheelEventState mouseWheelState)
        {
        }

        public event EventHandler<bool> ContextMenuRequested;
    }

    internal sealed class PcuDashGraphicsInteractionFactory : IPcuDashGraphicsInteractionFactory
    {
        public IPcuDashGraphicsInteraction Create()
        {
            return new PcuDashGraphicsInteraction();
        }
    }
}
