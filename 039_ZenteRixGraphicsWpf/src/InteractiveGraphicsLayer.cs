/*
 * A FrameworkElement that owns a single DrawingVisual and redraws it on request: Draw hands a
 * callback and client details to the visual, which opens a new drawing context, points its reused
 * DrawingContextGraphics wrapper at that context and runs the callback against it. Because
 * RenderOpen replaces the visual's earlier content, each call draws the whole layer again. The
 * visual is added as both a visual and a logical child so that WPF renders it.
 */
using System;
using System.Windows;
using System.Windows.Media;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.DrawingContext;

namespace ZenteRix.Graphics.Wpf
{
    internal sealed class InteractiveGraphicsLayer : FrameworkElement, IInteractiveGraphicsLayer
    {
        private sealed class InteractiveGraphicsVisual : DrawingVisual
        {
            /// <summary>
            /// One wrapper is reused for every draw and initialised again with each new context; it
            /// is usable only during the callback, because the context is closed when the using
            /// block ends.
            /// </summary>
            private readonly DrawingContextGraphics graphics = new DrawingContextGraphics();

            public void Draw(Action<IGraphics> drawAction, ClientDetails clientDetails)
            {
                using (DrawingContext drawingContext = this.RenderOpen())
                {
                    this.graphics.Init(clientDetails, drawingContext);
                    drawAction(this.graphics);
                }
            }
        }

        private readonly InteractiveGraphicsVisual interactiveGraphicsVisual = new InteractiveGraphicsVisual();

        public InteractiveGraphicsLayer()
        {
            this.AddVisualChild(this.interactiveGraphicsVisual);
            this.AddLogicalChild(interactiveGraphicsVisual);
        }
        protected override int VisualChildrenCount
        {
            // The field is readonly and set at construction, so the count is 1 and GetVisualChild
            // returns that visual whatever index it is given.
            get { return (this.interactiveGraphicsVisual != null) ? 1 : 0; }
        }
        public void Draw(Action<IGraphics> drawAction, ClientDetails clientDetails)
        {
            this.interactiveGraphicsVisual.Draw(drawAction, clientDetails);
        }
        protected override Visual GetVisualChild(int index)
        {
            return this.interactiveGraphicsVisual;
        }
    }
}
