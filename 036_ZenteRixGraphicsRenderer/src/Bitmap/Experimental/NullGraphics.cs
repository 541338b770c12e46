/*
 * Provides a bitmap graphics object whose drawing calls do nothing. Every draw, clear,
 * frame-bracketing and pixel-copy method has an empty body, and text measurement reports a fixed 1
 * by 1 size. Instances come only from the static Create method, which builds the object and then
 * runs Init before returning it as IBitmapGraphics. The only state kept is the ClientDetails
 * passed in at creation.
 */
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Bitmap.Interfaces;

namespace ZenteRix.Graphics.Renderer.Bitmap.Experimental
{
    /// <summary>
    /// The constructor is private, so every instance is created through Create.
    /// </summary>
    internal sealed class NullGraphics : DisposableBase, IBitmapGraphics
    {
        #region Instance methods

        /// <summary>
        /// Returns the ClientDetails captured at construction. Nothing in the class assigns it
        /// again.
        /// </summary>
        public ClientDetails ClientDetails
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                return clientDetails;
            }
        }

        #endregion

        #region Private Fields

        private readonly ClientDetails clientDetails;

        #endregion

        #region Constructors

        private NullGraphics(GraphicsOptions graphicsOptions, ClientDetails clientDetails)
        {
            this.clientDetails = clientDetails;
        }

        #endregion

        #region IBitmapGraphics Members

        /// <summary>
        /// Both ref arguments are left as the caller passed them, so the caller's buffer and stride
        /// come back unchanged.
        /// </summary>
        public void CopyPixels(ref byte[] backBuffer, ref int backBufferStride)
        {
        }

        #endregion

        #region IGraphics Member

        public void Clear(AtlasColor colour)
        {
        }

        public void DrawEllipse(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
        }

        public void DrawLine(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
        }

        public void DrawPoint(int x, int y, AtlasColor colour)
        {
        }

        public void DrawRectangle(int x1, int y1, int x2, int y2, LineStyle lineStyle, int lineWidth, AtlasColor colour)
        {
        }

        public void DrawText(string message, int x, int y, double rotationAngle, IGraphicsFont font, AtlasColor foregroundColour, AtlasColor? backgroundColour)
        {
        }

        public void FillEllipse(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
        }

        public void FillRectangle(int x1, int y1, int x2, int y2, AtlasColor colour)
        {
        }

        #endregion

        #region IGraphicsInternal Member

        public void BeginDraw()
        {
        }

        public void EndDraw()
        {
        }

        #endregion

        #region IGraphicsMeasurement Member

        /// <summary>
        /// Reports 1 by 1 for any message and font, so code that divides or lays out by measured
        /// size never gets zero from this class.
        /// </summary>
        public void MeasureText(string message, IGraphicsFont font, out int width, out int height)
        {
            width = 1;
            height = 1;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Constructs the instance first and then calls Init, so any setup in Init sees the
        /// assigned client details.
        /// </summary>
        public static IBitmapGraphics Create(GraphicsOptions graphicsOptions, ClientDetails clientDetails)
        {
            var result = new NullGraphics(graphicsOptions, clientDetails);
            result.Init();
            return result;
        }

        #endregion

        #region Protected Override methods

        /// <summary>
        /// No managed resources are held, so disposal releases nothing here.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
        }

        #endregion

        #region Private methods

        private void Init()
        {
        }

        #endregion
    }
}
