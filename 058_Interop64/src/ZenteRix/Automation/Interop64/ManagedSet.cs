/*
 * Forwards set queries to a set service created once in the constructor and maps layer numbers to
 * session ids. Composite sessions and set data are copied into native blocks through Module1.
 * GetSessionIdForLayer answers directly by indexing the composite-session list.
 */
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services;
using System;

namespace ZenteRix.Automation.Interop64
{
    unsafe class ManagedSet : IDisposable
    {
        private ISetService m_SetService;

        public ManagedSet()
        {
            m_SetService = SetServiceClient.CreateAutomationService();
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
                return m_SetService;
            }
        }

        public void OnChannelAborted()
        {
        }

        public unsafe void GetLayers(ObjectId setId, CompositeSessionArrayHandle *layers)
        {
            // Each composite session of the set becomes one layer in the native array.
            Module1.SetCompositeSessionArray(layers,
                m_SetService.GetCompositeSessions(setId));
            GC.KeepAlive(this);
        }
        public unsafe void GetSet(ObjectId setId, NativeBlock8AD *set)
        {
            Module1.SetSet(set,
                m_SetService.GetSet(setId));
            GC.KeepAlive(this);
        }
        public SessionId GetSessionIdForLayer(ObjectId setId, int nlayer)
        {
            // Layers count from 1, so layer n is element n-1. With three composite sessions,
            // nlayer 2 matches at i = 1 and returns that element's Id, while nlayer 4 fails the
            // bound check and skips the loop.
            CompositeSession[] cout = m_SetService.GetCompositeSessions(setId); 
            int count = cout.Length;
            if (nlayer <= count)
            {
                for (int i=0; i < count; i++)
                {
                    var obj = cout[i];
                    var n = i+1; // layer starts at 1
                    if (n == nlayer)
                    {
                        var result = ((SessionBase)obj).Id;
                        GC.KeepAlive(this);
                        return result;
                    }
                }
            }
            GC.KeepAlive(this);
            // Also reached for nlayer 0 or a negative value, because no loop index yields a
            // matching n.
            return null;

        }
        public void RemoveSet(ObjectId setId)
        {
            m_SetService.RemoveSet(setId);
            GC.KeepAlive(this);
        }
    }
}
