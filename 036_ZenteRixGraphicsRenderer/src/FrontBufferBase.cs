/*
 * Front-buffer base that stores the latest ClientDetails and lets subclasses react to changes and
 * release resources through two overridable hooks.
 */
using ZenteRix.Api.Core.System;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Renderer.Interfaces;

namespace ZenteRix.Graphics.Renderer
{
    internal abstract class FrontBufferBase : DisposableBase, IFrontBuffer
    {
        public ClientDetails ClientDetails
        {
            get;
            private set;
        }

        public void ClearGraphics()
        {
            OnClearGraphics();
        }

        public bool SetClientDetails(ClientDetails clientDetails)
        {
            // Details equal by == report no change and skip the hook; otherwise the new value is
            // stored before OnSetClientDetails runs, so the hook sees it.
            if (clientDetails == ClientDetails)
            {
                return false;
            }
            ClientDetails = clientDetails;
            return OnSetClientDetails();
        }

        protected virtual void OnClearGraphics()
        {
        }

        protected override void OnDisposeManagedResources()
        {
            OnClearGraphics();
        }

        protected virtual bool OnSetClientDetails()
        {
            return true;
        }
    }
}
