#pragma warning disable 1591

namespace ATLAS
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;


    /// <summary>
    /// The interface IWorkbookEventsSink_SinkHelper
    ///    wraps the standard event plumbing to help sink events.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class IWorkbookEventsSink_SinkHelper : ATLAS.IWorkbookEventsSink
    {
        /// <summary>
        /// Subscription cookie for this listener; zero means it has no subscription.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Internal, so only this assembly creates listeners.
        /// </summary>
        internal IWorkbookEventsSink_SinkHelper()
        {
            m_dwCookie = 0;
        }

    }

    /// <summary>
    /// The class IWorkbookEventsSink_EventProvider
    ///     provides the implementation to sink events.
    /// Clients use the methods in the Event interface
    ///     to link and unlink event handlers.
    /// </summary>
    internal sealed partial class IWorkbookEventsSink_EventProvider :
        ATLAS.IWorkbookEventsSink_Event, IDisposable
    {
        //The ConnectionPoint Container that will hold our ConnectionPoint
        private IConnectionPointContainer m_ConnectionPointContainer;
        // List of event sinks to be maintained internally
        private ArrayList m_aEventSinkHelpers;
        // The connection point itself
        private IConnectionPoint m_ConnectionPoint;

        // Now hook up the ConnectionPoint
        private void Init()
        {
			// Obtain an interface to the connection point
            IConnectionPoint connectionPoint = null;
            // Identifies the source event interface. Guid(byte[]) reads the first three fields
            // little-endian, so keep this exact byte order.
            Guid eventsGuid = new Guid(new byte[16] { 0x55, 0xb3, 0xe2, 0x9a, 0xda, 0x13, 0x47, 0x4e, 0xbf, 0xe9, 0xe9, 0x38, 0x29, 0x87, 0x2c, 0x98 });
            // If the container has no such connection point, interop throws, and m_ConnectionPoint
            // is left unset.
            m_ConnectionPointContainer.FindConnectionPoint(
                  ref eventsGuid, out connectionPoint);
            m_ConnectionPoint = connectionPoint;

            // Create an array list of event sinks
            m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// Constructor takes An Object.
        /// The parameter pContainer is the source object
        ///  as the object that holds the source interface
        ///  and that implements IConnectionPointContainer.
        /// </summary>
        public IWorkbookEventsSink_EventProvider(object pContainer)
        {
            // QueryInterface for IConnectionPointContainer
            this.m_ConnectionPointContainer = (IConnectionPointContainer)pContainer;
        }

        public void Dispose()
        {
            // Cleanup runs first. If it throws, the suppression below is skipped and the finalizer
            // can still retry the release.
            Cleanup();
            // Cleanup already ran, so the finalizer must not repeat it.
            GC.SuppressFinalize(this);
        }
    }
}
