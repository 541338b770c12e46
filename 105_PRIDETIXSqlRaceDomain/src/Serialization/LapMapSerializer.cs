/*
 * Converts lap-specific maps to and from a flat byte layout held in a MemoryStream, choosing
 * between the linear and bilinear shapes by a map-type byte. Serialize writes six strings, a flag,
 * the optional X breakpoints and values, the type byte and the Int16 lap number. For bilinear maps
 * it then writes the Y conversion name and the optional Y breakpoints. Deserialize reads back in
 * exactly that order, so the two methods must always change together. The selector ties each
 * closed generic instance to its message entity type.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    class LapMapSerializer<T> : ISerializer<T>, ISelectableSerializer where T : LapMapBase
    {
        /// <summary>
        /// The concrete map is built from the type byte in the data, not from T, and then cast with
        /// as. A bilinear payload read through a LapLinearMap instance, or the reverse, therefore
        /// yields null instead of throwing.
        /// </summary>
        public T Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var name = stream.ReadString();
                var description = stream.ReadString();
                var units = stream.ReadString();
                var format = stream.ReadString();
                var conversionXFunctionName = stream.ReadString();
                var conversionValueFunctionName = stream.ReadString();
                var hasBreakPointData = stream.ReadBoolean();
                double[] breakXPoints = null;
                double[] values = null;
                if(hasBreakPointData)
                {
                    breakXPoints = stream.ReadDoubleArray();
                    values = stream.ReadDoubleArray();
                }

                // Stream.ReadByte gives an int from 0 to 255, or -1 at end of stream, and any
                // value other than LapBilinear takes the linear branch below.
                var mapType = (MapType)stream.ReadByte();
                var lapNumber = stream.ReadInt16();

                if(mapType == MapType.LapBilinear)
                {
                    var conversionYFunctionName = stream.ReadString();
                    double[] breakYPoints = null;
                    // Y breakpoints are present only when the shared flag was set, which mirrors
                    // Serialize writing them under the same flag.
                    if (hasBreakPointData)
                    {
                        breakYPoints = stream.ReadDoubleArray();
                    }

                    return hasBreakPointData ?
                        new LapBilinearMap(lapNumber, name, description, units, format, conversionXFunctionName, conversionYFunctionName, conversionValueFunctionName, breakXPoints, breakYPoints, values) as T :
                        new LapBilinearMap(lapNumber, name, description, units, format, conversionXFunctionName, conversionValueFunctionName, conversionYFunctionName) as T;
                }
                return hasBreakPointData ?
                    new LapLinearMap(lapNumber, name, description, units, format, conversionXFunctionName, conversionValueFunctionName, breakXPoints, values) as T :
                    new LapLinearMap(lapNumber, name, description, units, format, conversionXFunctionName, conversionValueFunctionName) as T;
            }
        }

        public byte[] Serialize(T item)
        {
            using (var stream = new MemoryStream())
            {
                stream.WriteString(item.Name);
                stream.WriteString(item.Description);
                stream.WriteString(item.Units);
                stream.WriteString(item.Format);
                stream.WriteString(item.ConversionXFunctionName);
                stream.WriteString(item.ConversionValueFunctionName);

                // The flag is true only when both the X breakpoints and the values are present. A
                // map holding just one of them is written with neither array, and the reader then
                // builds it through the constructor without breakpoints.
                var hasBreakPointData = (item.BreakXPoints != null && item.Values != null);
                stream.WriteBoolean(hasBreakPointData);
                if (hasBreakPointData)
                {
                    stream.WriteDoubleArray(item.BreakXPoints);
                    stream.WriteDoubleArray(item.Values);
                }

                // The type byte and the lap number must stay in this order, because Deserialize
                // reads the byte and then an Int16 before it branches on the type.
                MapType mapType = (item is LapBilinearMap ? MapType.LapBilinear : MapType.LapLinear);
                stream.WriteByte((byte)mapType);
                stream.WriteInt16(item.LapNumber);

                if (item is LapBilinearMap)
                {
                    stream.WriteString((item as LapBilinearMap).ConversionYFunctionName);
                    if (hasBreakPointData)
                    {
                        stream.WriteDoubleArray((item as LapBilinearMap).BreakYPoints);
                    }
                }

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reading this property throws ArgumentException for any T other than exactly LapLinearMap
        /// or LapBilinearMap, including a subclass of either.
        /// </summary>
        public SerializerSelector selector
        {
            get
            {
                if (typeof(T) == typeof(LapLinearMap)) 
                {
                    return new SerializerSelector(MessageEntityType.LapLinearMap, MessageVersion.Version0);
                }
                else if(typeof(T) == typeof(LapBilinearMap))
                {
                    return new SerializerSelector(MessageEntityType.LapBilinearMap, MessageVersion.Version0);
                }
                else throw new ArgumentException("Unknown type Map serializer: " + typeof(T).Name);
            }
        }
    }
}
