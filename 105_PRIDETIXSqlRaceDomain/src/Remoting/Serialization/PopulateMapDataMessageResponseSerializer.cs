/*
 * Carries map data as three arrays of doubles (the X break points, the Y break points and the
 * values) for message version 0. Each array is copied to raw bytes with Buffer.BlockCopy and
 * written as a byte array. Deserialize reads three byte arrays in the same order and copies them
 * back into doubles. The session key comes from the envelope, not from the payload.
 */
using System;
using System.IO;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Serialization
{
    internal class PopulateMapDataMessageResponseSerializer : IMessageSerializer, ISelectableSerializer
    {
        public DataMessage Serialize(MessageBase message)
        {
            var typedMessage = (PopulateMapDataMessageResponse)message;
            byte[] dataArray;
            using (var stream = new MemoryStream())
            {
                var breakXBytes = GetBytes(typedMessage.BreakXPoints);
                stream.WriteByteArray(breakXBytes);
                breakXBytes = GetBytes(typedMessage.BreakYPoints);
                stream.WriteByteArray(breakXBytes);
                breakXBytes = GetBytes(typedMessage.Values);
                stream.WriteByteArray(breakXBytes);
                dataArray = stream.ToArray();
            }

            return new DataMessage(message.MessageKey, message.MessageType, MessageVersion, dataArray);
        }

        public MessageBase Deserialize(DataMessage data)
        {
            double[] breakXArray,
                    breakYArray,
                     valueArray;
            using (var stream = new MemoryStream(data.Message))
            {
                breakXArray = GetValuesFromBytes(stream.ReadByteArray());
                breakYArray = GetValuesFromBytes(stream.ReadByteArray());
                valueArray = GetValuesFromBytes(stream.ReadByteArray());
            }
            return new PopulateMapDataMessageResponse((SessionKey)data.MessageKey, breakXArray, breakYArray, valueArray);
        }

        private static byte[] GetBytes(double[] values)
        {
            // Each double takes 8 bytes, so 3 values yield a 24-byte buffer and an empty array
            // yields an empty buffer. BlockCopy copies memory as it is, so the byte order is that
            // of the machine running the code.
            var result = new byte[values.Length * sizeof(double)];
            Buffer.BlockCopy(values, 0, result, 0, result.Length);
            return result;
        }

        private static double[] GetValuesFromBytes(byte[] data)
        {
            // Integer division sizes the target, so 24 bytes give 3 doubles. A length that is not
            // a multiple of 8, such as 20, gives 2 doubles, and copying all 20 bytes into those 16
            // then makes BlockCopy throw.
            var valueArray = new double[data.Length / sizeof(double)];
            Buffer.BlockCopy(data, 0, valueArray, 0, data.Length);
            return valueArray;
        }

        public SerializerSelector selector
        {
            get { return new SerializerSelector(MessageEntityType.PopulateMapDataMessageResponse, MessageVersion); }
        }

        public MessageVersion MessageVersion
        {
            get { return MessageVersion.Version0; }
        }
    }
}
