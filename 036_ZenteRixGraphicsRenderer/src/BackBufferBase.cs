/*
 * Manages the shared state and call order for back buffers. SetClientDetails and ClearGraphics
 * mark a reset as pending under BackBufferLock. InitGraphics consumes that mark: it tears
 * resources down and, for a non-empty client area, rebuilds them through the subclass hooks
 * OnClearGraphics and OnInitGraphics. BeginDraw and EndDraw bracket drawing on Graphics with
 * optional pre and post hooks and take no lock.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Graphics.Renderer.Interfaces;
using System;

namespace ZenteRix.Graphics.Renderer
{
    internal abstract class BackBufferBase : DisposableBase, IBackBuffer
    {
        /// <summary>
        /// Set by SetClientDetails and ClearGraphics and cleared only by InitGraphics; always read
        /// and written under BackBufferLock.
        /// </summary>
        protected bool IsResetBackBufferPending = false;

        /// <summary>
        /// Object used for locking access to the back buffer.
        /// </summary>
        protected readonly object BackBufferLock = new object();

        public abstract IGraphicsInternal Graphics { get; }

        protected BackBufferBase(ILogger logger, GraphicsOptions graphicsOptions)
        {
            Logger = logger;
            GraphicsOptions = graphicsOptions;
        }

        public ClientDetails ClientDetails { get; private set; }

        public GraphicsOptions GraphicsOptions { get; }

        /// <summary>
        /// Gets my logger.
        /// </summary>
        protected ILogger Logger { get; }

        public void BeginDraw()
        {
            OnPreBeginDraw();
            Graphics.BeginDraw();
            OnPostBeginDraw();
        }

        public void ClearGraphics()
        {
            lock (BackBufferLock)
            {
                // While ClientDetails is null, for example before the first SetClientDetails,
                // there is nothing to clear and no reset is marked.
                if (ClientDetails == null)
                {
                    return;
                }

                OnClearGraphics();

                IsResetBackBufferPending = true;
            }
        }

        public void EndDraw()
        {
            OnPreEndDraw();
            Graphics.EndDraw();
            OnPostEndDraw();
        }

        public bool InitGraphics()
        {
            lock (BackBufferLock)
            {
                if (!IsResetBackBufferPending)
                {
                    return false;
                }

                IsResetBackBufferPending = false;

                OnClearGraphics();

                // A zero or negative size, such as a 0×0 client area, leaves the buffer cleared
                // and uninitialised; the pending mark is already gone, so a later SetClientDetails
                // or ClearGraphics is needed before InitGraphics tries again.
                if (ClientDetails.PixelWidth <= 0 || ClientDetails.PixelHeight <= 0)
                {
                    return false;
                }

                OnInitGraphics();

                return true;
            }
        }

        public void SetClientDetails(ClientDetails clientDetails)
        {
            lock (BackBufferLock)
            {
                ClientDetails = clientDetails;
                IsResetBackBufferPending = true;
            }
        }

        /// <summary>
        /// Releases the subclass resources under the lock so disposal cannot interleave with
        /// InitGraphics.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            lock (BackBufferLock)
            {
                OnClearGraphics();
            }
        }

        protected virtual void OnPostBeginDraw()
        {
        }

        protected virtual void OnPostEndDraw()
        {
        }

        protected virtual void OnPreBeginDraw()
        {
        }

        protected virtual void OnPreEndDraw()
        {
        }

        protected abstract void OnClearGraphics();

        protected abstract void OnInitGraphics();
    }
}
