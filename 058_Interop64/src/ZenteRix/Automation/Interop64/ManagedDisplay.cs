/*
 * Wraps a display service obtained once in the constructor and forwards display calls to it.
 * Results that native code needs are copied into caller-supplied native blocks through Module1
 * setters. Dispose and OnChannelAborted leave the service untouched, so the same service stays in
 * use for the object's lifetime.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services;
using System;

namespace ZenteRix.Automation.Interop64
{
    class ManagedDisplay : IDisposable
    {
        private IDisplayService m_DisplayService;

        public ManagedDisplay()
        {
            // The service is created once here and never replaced, unlike the lazily rebuilt
            // application client.
            m_DisplayService = DisplayServiceClient.CreateAutomationService();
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
                return m_DisplayService;
            }
        }

        /// <summary>
        /// Does nothing, so an aborted channel is not reset or recreated here.
        /// </summary>
        public void OnChannelAborted()
        {
        }
                
        public void AssociateSet(ObjectId displayId, ObjectId setId)
        {
            m_DisplayService.AssociateSetToDisplay(displayId, setId);
            GC.KeepAlive(this);
        }
        public unsafe void GetDisplayParameters(ObjectId displayId, DisplayParameterArrayHandle *parameters)
        {
            // The parameters are fetched from the service first, then written into the native
            // array handle.
            Module1.SetDisplayParameterArray(parameters,
                m_DisplayService.GetDisplayParameters(displayId));
            GC.KeepAlive(this);
        }
        public unsafe void GetTimeBase(ObjectId displayId, NativeBlock8AE * timebase)
        {
            Module1.SetTimeBase(timebase,
                m_DisplayService.GetDisplayTimeBase(displayId));
            GC.KeepAlive(this);
        }
        public void RemoveDisplay(ObjectId displayId)
        {
            m_DisplayService.RemoveDisplay(displayId);
            GC.KeepAlive(this);
        }
        public void SetLockedToCurrentAssociation(ObjectId displayId, bool isLockedToCurrentAssociation)
        {
            m_DisplayService.SetDisplayLockedToCurrentAssociation(displayId, isLockedToCurrentAssociation);
            GC.KeepAlive(this);
        }
    }
}
