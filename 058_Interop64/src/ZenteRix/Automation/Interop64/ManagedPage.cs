/*
 * Wraps a page service created once in the constructor and forwards page operations to it. Results
 * bound for native code, such as a duplicated page or a tab color, are written into
 * caller-supplied native blocks through Module1. Dispose and OnChannelAborted do nothing, so the
 * service lives as long as the object.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services;
using System;

namespace ZenteRix.Automation.Interop64
{
    class ManagedPage : IDisposable
    {
        private IPageService m_PageService;

        public ManagedPage()
        {
            m_PageService = PageServiceClient.CreateAutomationService();
            GC.KeepAlive(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

            GC.KeepAlive(this);
        }
        
        public IAutomationService Channel
        {
            get 
            {
                return m_PageService;
            }
        }

        public void OnChannelAborted()
        {
        }

        public void ActivatePage(ObjectId pageId)
        {
            m_PageService.ActivatePage(pageId);
            GC.KeepAlive(this);
        }
        public void AssociateSet(ObjectId pageId, ObjectId setId)
        {
            m_PageService.AssociateSetToPage(pageId, setId);
            GC.KeepAlive(this);
        }
        public unsafe void DuplicatePage(ObjectId pageId, NativeBlock8W * page)
        {
            // The duplicate returned by the service is copied into the caller's native page block.
            Module1.SetPage(page,
                m_PageService.DuplicatePage(pageId));
            GC.KeepAlive(this);
        }
        public void RemovePage(ObjectId pageId)
        {
            m_PageService.RemovePage(pageId);
            GC.KeepAlive(this);
        }
        public void SetLockedToCurrentAssociation(ObjectId pageId, bool isLockedToCurrentAssociation)
        {
            m_PageService.SetPageLockedToCurrentAssociation(pageId, isLockedToCurrentAssociation);
            GC.KeepAlive(this);
        }
        public unsafe void SetTabColor(ObjectId pageId, uint colorRef, NativeBlock8R* color)
        {
            // Splits colorRef into its low three bytes with a fixed first component of 0xFF; for
            // example, 0x00332211 becomes Color(0xFF, 0x11, 0x22, 0x33), and the top byte is
            // ignored.
            Module1.SetColor(color, new Api.Models.Color(0xFF, (byte)colorRef, (byte)(colorRef >> 8), (byte)(colorRef >> 16)));
            // The color is written into the native block first and then read back as a handle for
            // the service call, so the two lines must stay in this order.
            m_PageService.SetPageTabColor(pageId, Module1.GetColorHandle(color));
            GC.KeepAlive(this);
        }
    }
}
