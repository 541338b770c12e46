/*
 * Wraps an ATLAS data callback interface for one stream. Outgoing byte packets get a length prefix
 * and padding to an even length, then go to clients or to the server depending on the role the
 * interface reports. Session config and recording notifications are forwarded through delegate
 * fields that the constructor binds to private handlers.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using PRIDETIX.SqlRace.DataFeed;
using PRIDETIX_OCS_GENERIC_DATA_INTERFACE;

namespace PRIDETIX.SqlRace.ATLAS.Communication
{
    /// <summary>
    /// Encapsulates the IDataCallbackInterface 
    /// </summary>
    internal class AtlasApiCallBacks
    {
        /// <summary>
        /// May be null, in which case Send and the session handlers do nothing.
        /// </summary>
        private readonly IDataCallbackInterface atlasApiCallBack;
        private readonly ushort streamId;

        /// <summary>
        /// These are public readonly delegate fields, so callers invoke them directly; each holds
        /// only the private handler bound in the constructor.
        /// </summary>
        public readonly EventHandler<LiveSessionEventArgs> RecordingComplete;
        public readonly EventHandler<LiveSessionEventArgs> RecordingStarted;
        public readonly EventHandler<LiveSessionEventArgs> ConfigComplete;

        public AtlasApiCallBacks(IDataCallbackInterface atlasAPI, ushort streamID)
        {
            atlasApiCallBack = atlasAPI;

            RecordingComplete += OnRecordingComplete;
            ConfigComplete += OnConfigComplete;            
            RecordingStarted += OnRecordingStated;

            streamId = streamID;
        }

        /// <summary>
        /// The RecordingStarted handler takes no action, so a recording start is not passed on to
        /// the interface.
        /// </summary>
        private static void OnRecordingStated(object sender, LiveSessionEventArgs e)
        {}

        private void OnConfigComplete(object sender, LiveSessionEventArgs e)
        {
            if (atlasApiCallBack != null)
            {
                // The session key is handed over in its string form.
                atlasApiCallBack.ConfigComplete(e.Key.ToString());
            }
        }

        private void OnRecordingComplete(object sender, LiveSessionEventArgs e)
        {
            if (atlasApiCallBack != null)
            {
                atlasApiCallBack.RecordingComplete();
            }
        }

        /// <summary>
        /// Builds a 4-byte length from BitConverter in machine byte order, followed by the payload,
        /// and pads the result to an even length. For example, 5 data bytes give 9, so a 10-byte
        /// array is allocated and its last byte stays zero. A null data array throws at
        /// data.Length.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Send(Byte[] data, bool isConfigData)
        {
            if (atlasApiCallBack == null)
            {
                return;
            }
            
            //prefix a length field to the packet.
            var length = BitConverter.GetBytes(data.Length);
                
            //byte[] must be even length - for RT to accept - add a single zero byte to the end.
            var padded = (data.Length + length.Length) % 2 != 0 ? new byte[data.Length + length.Length + 1] : new byte[data.Length + length.Length];
            Buffer.BlockCopy(length, 0, padded, 0, length.Length);
            Buffer.BlockCopy(data, 0, padded, length.Length, data.Length);

            // The stream id is applied to the interface before either send path runs.
            SetStreamId(streamId);

            if (atlasApiCallBack.IsServer())
            {
                // Config data goes to clients on the priority channel, and everything else goes on
                // the normal one.
                if (isConfigData)
                {
                    atlasApiCallBack.SendStreamPriorityMsgToClients(padded, streamId);
                }
                else
                {
                    atlasApiCallBack.SendStreamMsgToClients(padded, streamId);
                }
            }
            else
            {
                atlasApiCallBack.SetStreamID(streamId);
                // As a client, every packet goes to the server with no priority distinction.
                atlasApiCallBack.SendMsgToServer(padded);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        public void SetStreamId(ushort id)
        {
            atlasApiCallBack.SetStreamID(id);
        }

        [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        public bool IsServer()
        {
            return atlasApiCallBack.IsServer();
        }
    }
}
