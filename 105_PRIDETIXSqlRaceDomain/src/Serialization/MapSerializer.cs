/*
 * Converts general maps to and from bytes using the lap map field order without the lap number,
 * and chooses linear or bilinear by a type byte. Whether breakpoint arrays are written is fixed
 * per serializer instance by includeBinaryData, not by what the map holds. Deserialize, by
 * contrast, follows the flag stored in the data. The selector maps the closed generic type to its
 * message entity.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    class MapSerializer<T> : ISerializer<T>, ISelectableSerializer where T : MapBase
    {
        /// <summary>
        /// Set once in the constructor. When false, only the names and conversion function names
        /// are written, and the reader rebuilds a map without breakpoints.
        /// </summary>
        private readonly bool includeBinaryData;

        public MapSerializer(bool includeBinaryData)
        {
            this.includeBinaryData = includeBinaryData;
        }

        /// <summary>
        /// Defaults to omitting breakpoint data.
        /// </summary>
        public MapSerializer() : this (false)
        {
        }

        /// <summary>
        /// As in the lap serializer, the concrete class comes from the stored type byte and is cast
        /// with as, so a mismatch between T and the payload returns null.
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

                // Any byte other than Bilinear, including -1 from ReadByte at end of stream,
                // builds a LinearMap.
                var mapType = (MapType)stream.ReadByte();

                if(mapType == MapType.Bilinear)
                {
                    var conversionYFunctionName = stream.ReadString();
                    double[] breakYPoints = null;
                    if (hasBreakPointData)
                    {
                        breakYPoints = stream.ReadDoubleArray();
                    }

                    return hasBreakPointData ?
                        new BilinearMap(name, description, units, format, conversionXFunctionName, conversionYFunctionName, conversionValueFunctionName, breakXPoints, breakYPoints, values) as T :
                        new BilinearMap(name, description, units, format, conversionXFunctionName, conversionValueFunctionName, conversionYFunctionName) as T;
                }
                return hasBreakPointData ?
                    new LinearMap(name, description, units, format, conversionXFunctionName, conversionValueFunctionName, breakXPoints, values) as T :
                    new LinearMap(name, description, units, format, conversionXFunctionName, conversionValueFunctionName) as T;
            }
        }

        public byte[] Serialize(T item)
        {
            // Stays null when item is null, so a null map serializes to null rather than to an
            // empty array.
            byte[] result = null;
            using (var stream = new MemoryStream())
            {
                if (item != null)
                {
                    stream.WriteString(item.Name);
                    stream.WriteString(item.Description);
                    stream.WriteString(item.Units);
                    stream.WriteString(item.Format);
                    stream.WriteString(item.ConversionXFunctionName);
                    stream.WriteString(item.ConversionValueFunctionName);
                    // The stored flag is the instance setting, not a check of the map. When it is
                    // true, the map's own arrays are written as they are, and the reader expects
                    // them to be present.
                    stream.WriteBoolean(includeBinaryData);
                    if (includeBinaryData)
                    {
                        // Stream BreakPointX and Value. For a Linear map this is all we need
                        stream.WriteDoubleArray(item.BreakXPoints);
                        stream.WriteDoubleArray(item.Values);
                    }

                    // The type byte sits after the optional arrays, where Deserialize reads it,
                    // and the Y fields follow it only for BilinearMap.
                    MapType mapType = (item is BilinearMap ? MapType.Bilinear : MapType.Linear);
                    stream.WriteByte((byte)mapType);

                    if (item is BilinearMap)
                    {
                        // This is specific to the Bilinear (as there is no Y conversion string in a Linear Map)
                        stream.WriteString((item as BilinearMap).ConversionYFunctionName);
                        if (includeBinaryData)
                        {
                            // Stream BreakPointY
                            stream.WriteDoubleArray((item as BilinearMap).BreakYPoints);
                        }
                    }

                    // Copies the stream's bytes into a buffer sized from stream.Length, so the
                    // result holds the full written content.
                    result = new byte[stream.Length];
                    Buffer.BlockCopy(stream.ToArray(), 0, result, 0, (int)stream.Length);
                }
            }
            return result;
        }

        /// <summary>
        /// Only exactly LinearMap or BilinearMap are accepted; any other T, such as MapBase itself,
        /// throws ArgumentException when this property is read.
        /// </summary>
        public SerializerSelector selector
        {
            get
            {
                if (typeof(T) == typeof(LinearMap))
                {
                    return new SerializerSelector(MessageEntityType.LinearMap, MessageVersion.Version0);
                }
                else if (typeof(T) == typeof(BilinearMap))
                {
                    return new SerializerSelector(MessageEntityType.BilinearMap, MessageVersion.Version0);
                }
                else throw new ArgumentException("Unknown type Map serializer: " + typeof(T).Name);
            }
        }
    }
}
