using System;
using System.Collections.Generic;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// An interface for writing data into a session.
    /// <para>NOTE: This cannot be used to create virtual parameters, because virtual parameters are not supported</para>
    /// </summary>
    public interface ISessionWriter : ISessionBuilder, IDisposable
    {
        /// <summary>
        /// Read-only access to the laps in the session
        /// </summary>
        IReadOnlyCollection<Lap> Laps { get; }

        /// <summary>
        /// Read-only access to the channels in the session
        /// </summary>
        IReadOnlyDictionary<uint, Channel> Channels { get; }

        /// <summary>
        /// Read-only access to the conversions in the session
        /// </summary>
        IReadOnlyDictionary<string, Conversion> Conversions { get; }

        /// <summary>
        /// Read-only access to groups in the session
        /// </summary>
        IReadOnlyCollection<Group> Groups { get; }

        /// <summary>
        /// Read-only access to parameters in the session.
        /// </summary>
        IEnumerable<Parameter> Parameters { get; }

        /// <summary>
        /// Read-only access to parameters indexed by identifiers
        /// </summary>
        IReadOnlyDictionary<string, Parameter> ParametersByIdentifier { get; }

        /// <summary>
        /// Read-only access to session items
        /// </summary>
        IReadOnlyDictionary<string, string> SessionItems { get; }

        /// <summary>
        /// Write data into a periodic channel.
        /// <para></para>
        /// NOTE: Data status will be defaulted to <code>VALID</code>
        /// </summary>
        /// <param name="channel">The output channel (must be one of the periodic channels)</param>
        /// <param name="timestamp">Begin timestamp of the data</param>
        /// <param name="count">Data count (depending on the periodic frequency of the channel, offset is computed automatically)</param>
        /// <param name="data">Data to write</param>
        void WritePeriodicData(Channel channel, long timestamp, int count, byte[] data);

        /// <summary>
        /// Write an array of <code>sbyte</code> into a periodic channel<br></br>
        /// NOTE: Type of the periodic channel will be defaulted to <see cref="DataType.Signed8Bit"/>
        /// if this channel is created by this writer instance. Endianness will be determined by the value of 
        /// byteOrder passed in.<para></para>
        /// NOTE: Data status will be defaulted to <code>VALID</code>
        /// </summary>
        /// <param name="channel">The output channel (must be one of the periodic channels)</param>
        /// <param name="timestamp">Begin timestamp of the data</param>
        /// <param name="values">Values to write</param>
        /// <param name="count">Data count</param>
        /// <param name="byteOrder">Endianness (UPPER case corresponds to <code>BigEndian</code>, lower to <code>LittleEndian</code>)</param>
        void WritePeriodicValues(Channel channel, long timestamp, sbyte[] values, int count, ByteOrder byteOrder = ByteOrder.LittleEndian);

        /// <summary>
        /// Write an array of <code>unsigned byte</code> into a periodic channel<br></br>
        /// NOTE: Type of the periodic channel will be defaulted to <see cref="DataType.Unsigned8Bit"/>
        /// if this channel is created by this writer instance. Endianness will be determined by the value of 
        /// byteOrder passed in.<para></para>
        /// NOTE: Data status will be defaulted to <code>VALID</code>
        /// </summary>
        /// <param name="channel">The output channel (must be one of the periodic channels)</param>
        /// <param name="timestamp">Begin timestamp of the data</param>
        /// <param name="values">Values to write (implicitly converted to double)</param>
        /// <param name="count">Data count</param>
        /// <param name="byteOrder">Endianness (UPPER case corresponds to <code>BigEndian</code>, lower to <code>LittleEndian</code>)</param>
        void WritePeriodicValues(Channel channel, long timestamp, byte[] values, int count, ByteOrder byteOrder = ByteOrder.LittleEndian);

        /// <summary>
        /// Write an array of <code>short</code> into a periodic channel<br></br>
        /// NOTE: Type of the periodic channel will be defaulted to <see cref="DataType.Signed16Bit"/>
        /// if this channel is created by this writer instance. Endianness will be determined by the value of 
        /// byteOrder passed in.<para></para>
        /// NOTE: Data status will be defaulted to <code>VALID</code>
        /// </summary>
        /// <param name="channel">The output channel (must be one of the periodic channels)</param>
        /// <param name="timestamp">Begin timestamp of the data</param>
        /// <param name="values">Values to write</param>
        /// <param name="count">Data count</param>
        /// <param name="byteOrder">Endianness (UPPER case corresponds to <code>BigEndian</code>, lower to <code>LittleEndian</code>)</param>
        void WritePeriodicValues(Channel channel, long timestamp, short[] values, int count, ByteOrder byteOrder = ByteOrder.LittleEndian);

        /// <summary>
        /// Write an array of <code>unsigned short</code> into a periodic channel<br></br>
        /// NOTE: Type of the periodic channel will be defaulted to <see cref="DataType.Unsigned16Bit"/>
        /// if this channel is created by this writer instance. Endianness will be determined by the value of 
        /// byteOrder passed in.<para></para>
        /// NOTE: Data status will be defaulted to <code>VALID</code>
        /// </summary>
        /// <param name="channel">The output channel (must be one of the periodic channels)</param>
        /// <param name="timestamp">Begin timestamp of the data</param>
        /// <param name="values">Values to write (implicitly converted to double)</param>
        /// <param name="count">Data count</param>
        /// <param name="byteOrder">Endianness (UPPER case corresponds to <code>BigEndian</code>, lower to <code>LittleEndian</code>)</param>
        void WritePeriodicValues(Channel channel, long timestamp, ushort[]values, int count, ByteOrder byteOrder = ByteOrder.LittleEndian);

        /// <summary>
        /// Write an array of <code>int</code> into a periodic channel<br></br>
        /// NOTE: Type of the periodic channel will be defaulted to <see cref="DataType.Signed32Bit"/>
        /// if this channel is created by this writer instance. Endianness will be determined by the value of 
        /// byteOrder passed in.<para></para>
        /// NOTE: Data status will be defaulted to <code>VALID</code>
        /// </summary>
        /// <param name="channel">The output channel (must be one of the periodic channels)</param>
        /// <param name="timestamp">Begin timestamp of the data</param>
        /// <param name="values">Values to write</param>
        /// <param name="count">Data count</param>
        /// <param name="byteOrder">Endianness (UPPER case corresponds to <code>BigEndian</code>, lower to <code>LittleEndian</code>)</param>
        void WritePeriodicValues(Channel channel, long timestamp, int[] values, int count, ByteOrder byteOrder = ByteOrder.LittleEndian);

        /// <summary>
        /// Write an array of <code>unsigned int</code> into a periodic channel<br></br>
        /// NOTE: Type of the periodic channel will be defaulted to <see cref="DataType.Unsigned32Bit"/>
        /// if this channel is created by this writer instance. Endianness will be determined by the value of 
        /// byteOrder passed in.<para></para>
        /// NOTE: Data status will be defaulted to <code>VALID</code>
        /// </summary>
        /// <param name="channel">The output channel (must be one of the periodic channels)</param>
        /// <param name="timestamp">Begin timestamp of the data</param>
        /// <param name="values">Values to write (implicitly converted to double)</param>
        /// <param name="count">Data count</param>
        /// <param name="byteOrder">Endianness (UPPER case corresponds to <code>BigEndian</code>, lower to <code>LittleEndian</code>)</param>
        void WritePeriodicValues(Channel channel, long timestamp, uint[]values, int count, ByteOrder byteOrder = ByteOrder.LittleEndian);

        /// <summary>
        /// Write an array of <code>float</code> into a periodic channel<br></br>
        /// NOTE: Type of the periodic channel will be defaulted to <see cref="DataType.FloatingPoint32Bit"/>
        /// if this channel is created by this writer instance. Endianness will be determined by the value of 
        /// byteOrder passed in.<para></para>
        /// NOTE: Data status will be defaulted to <code>VALID</code>
        /// </summary>
        /// <param name="channel">The output channel (must be one of the periodic channels)</param>
        /// <param name="timestamp">Begin timestamp of the data</param>
        /// <param name="values">Values to write</param>
        /// <param name="count">Data count</param>
        /// <param name="byteOrder">Endianness (UPPER case corresponds to <code>BigEndian</code>, lower to <code>LittleEndian</code>)</param>
        void WritePeriodicValues(Channel channel, long timestamp, float[] values, int count, ByteOrder byteOrder = ByteOrder.LittleEndian);

        /// <summary>
        /// Add a lap to the session
        /// </summary>
        /// <param name="number">Lap number</param>
        /// <param name="time">Start time in milliseconds</param>
        /// <param name="type">Lap type</param>
        void AddLap(int number, long time, LapType type);

        /// <summary>
        /// Add session metadata
        /// </summary>
        /// <param name="name">Metadata name</param>
        /// <param name="value">Metadata value</param>
        void AddSessionDetails(string name, string value);

        /// <summary>
        /// Close the session and release all associated resources
        /// </summary>
        /// <param name="extension">The file extension for the new session file. Must be "ssn" or "ssv".</param>
        void CloseSession(string extension = "ssn");
    }
}
