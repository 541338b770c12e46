/*
 * Adapts the ATLAS callback wrapper to the ICommunication contract. Outgoing message data goes to
 * the wrapper's Send, with High priority treated as config data. Live session control events are
 * translated into the wrapper's config-complete, recording-started and recording-complete
 * delegates. The server role is read from the callback interface on every access.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIDETIX.SqlRace.DataFeed;
using PRIDETIX.SqlRace.DataFeed.Enumerators;
using PRIDETIX.SqlRace.DataFeed.Interfaces;
using PRIDETIX_OCS_GENERIC_DATA_INTERFACE;

namespace PRIDETIX.SqlRace.ATLAS.Communication
{
    /// <summary>
    /// Implements the ICommunication interface to provide encapsulation of the ATLAS IDataCallbackInterface callback class.
    /// </summary>
    public class AtlasCommunication : ICommunication
    {
        private readonly AtlasApiCallBacks atlasCallBack;

        /// <summary>
        /// The stream id stays fixed for the lifetime of this instance, and the compression flag is
        /// stored as given.
        /// </summary>
        public AtlasCommunication(IDataCallbackInterface callbackInterface, ushort streamId, bool compressData)
        {
            atlasCallBack = new AtlasApiCallBacks(callbackInterface, streamId);
            CompressData = compressData;
        }

        /// <summary>
        /// Sets CompressData to false.
        /// </summary>
        public AtlasCommunication(IDataCallbackInterface callbackInterface, ushort streamId) : this(callbackInterface, streamId, false)
        {
        }
        
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public event EventHandler<MessageDataEventArgs> MessageDataReceived;

        public bool IsServer
        {
            get { return atlasCallBack.IsServer(); }
        }

        public bool CompressData { get; private set; }

        public void Send(IMessageData data)
        {
            bool configData = false;
            // Only High priority counts as config data and takes the priority send path; any other
            // priority is sent normally.
            if (data.Priority == MessagePriorityType.High)
            {
                configData = true;
            }
        
            atlasCallBack.Send(data.Data, configData);
        }

        /// <summary>
        /// Dispatches on args.Type and ignores any other type. Each branch makes one call and
        /// returns, so at most one delegate fires per event.
        /// </summary>
        public void OnSessionEvent(object sender, LiveSessionEventArgs args)
        {
            if (args.Type == LiveSessionControlEventType.ConfigFinished)
            {
                atlasCallBack.ConfigComplete(this, args);
                return;
            }

            if (args.Type == LiveSessionControlEventType.RecordingStarted)
            {
                // This delegate's handler does nothing, so a recording start goes no further than
                // this call.
                atlasCallBack.RecordingStarted(this, args);
                return;
            }

            if (args.Type == LiveSessionControlEventType.RecordingStopped)
            {
                atlasCallBack.RecordingComplete(this, args);
            }
        }
    }
}
