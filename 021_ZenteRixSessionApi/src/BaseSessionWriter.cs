using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRixSessionApi
{
  using System;
  using ReadOnlyCollection = System.Collections.ObjectModel.ReadOnlyCollection<Group>;
  using ReadOnlyCollectionLap = System.Collections.ObjectModel.ReadOnlyCollection<Lap>;
  using ReadOnlyDictionary = System.Collections.ObjectModel.ReadOnlyDictionary<string, string>;
  using ReadOnlyDictionaryChannel = System.Collections.ObjectModel.ReadOnlyDictionary<uint, Channel>;
  using ReadOnlyDictionaryConversion = System.Collections.ObjectModel.ReadOnlyDictionary<string, Conversion>;
  using ReadOnlyDictionaryParameter = System.Collections.ObjectModel.ReadOnlyDictionary<string, Parameter>;

  /// <summary>
  /// A <code>SessionWriter</code> is used to create Atlas session. The data written to the
  /// file up to the time <code>close</code> is called is not dependable until the close method is called.
  /// </summary>
  public abstract class BaseSessionWriter : ISessionWriter, ISessionBuilder
  {
    /// <summary>
    /// Groups are keyed by identifier. The Groups property returns them sorted by identifier, not
    /// in insertion order.
    /// </summary>
    private readonly IDictionary<string, Group> groups = new Dictionary<string, Group>();
    private readonly List<Lap> laps = new List<Lap>();
    private readonly IDictionary<uint, Channel> channels = new Dictionary<uint, Channel>();
    private readonly IDictionary<string, Conversion> conversions = new Dictionary<string, Conversion>();
    private readonly IDictionary<string, Parameter> parametersByIdentifier = new Dictionary<string, Parameter>();
    private readonly IDictionary<string, string> sessionItems = new Dictionary<string, string>();

    /// <summary>
    /// Gets or sets the next channel number to be used by the <code>BaseSessionWriter</code>.
    /// </summary>
    public uint NextChannelNumber { get; set; }

    /// <summary>
    /// Gets a value indicating whether the session is committed.
    /// </summary>
    public bool Committed { get; protected set; }

    /// <summary>
    /// Gets the list of laps in the session.
    /// </summary>
    public IReadOnlyCollection<Lap> Laps
    {
      // Each get wraps the live list. The wrapper is read-only, but it still reflects later
      // additions.
      get { return new ReadOnlyCollectionLap(laps); }
    }

    /// <summary>
    /// Gets the list of channels in the session.
    /// </summary>
    public IReadOnlyDictionary<uint, Channel> Channels
    {
      get { return new ReadOnlyDictionaryChannel(channels); }
    }

    /// <summary>
    /// Gets the list of conversions in the session.
    /// </summary>
    public IReadOnlyDictionary<string, Conversion> Conversions
    {
      get { return new ReadOnlyDictionaryConversion(conversions); }
    }

    /// <summary>
    /// Gets the list of groups in the session.
    /// </summary>
    public IReadOnlyCollection<Group> Groups
    {
      // A new sorted snapshot list is built on every call.
      get { return new ReadOnlyCollection(new List<Group>(groups.Values.OrderBy(g => g.Identifier))); }
    }

    /// <summary>
    /// Gets the list of parameters in the session.
    /// </summary>
    public IEnumerable<Parameter> Parameters
    {
      // This returns a copy, so parameters added later do not appear in a list already obtained.
      get { return new List<Parameter>(parametersByIdentifier.Values); }
    }

    /// <summary>
    /// Gets the list of parameters in the session by identifier.
    /// </summary>
    public IReadOnlyDictionary<string, Parameter> ParametersByIdentifier
    {
      get { return new ReadOnlyDictionaryParameter(parametersByIdentifier); }
    }

    /// <summary>
    /// Gets the session items in the session.
    /// </summary>
    public IReadOnlyDictionary<string, string> SessionItems
    {
      get { return new ReadOnlyDictionary(sessionItems); }
    }

    /// <summary>
    /// Adds a session item to the session.
    /// </summary>
    /// <param name="name">The name of the session item.</param>
    /// <param name="value">The value of the session item.</param>
    public void AddSessionDetails(string name, string value)
    {
      // The early return happens only when both the name is null or empty and the value is null. A
      // null name with a non-null value still reaches the indexer, and a null dictionary key
      // throws ArgumentNullException.
      if (string.IsNullOrEmpty(name) && value == null) return;
      // The indexer replaces any existing item with the same name, so the last value wins.
      sessionItems[name] = value;
    }

    /// <summary>
    /// Adds a group to the session.
    /// </summary>
    /// <param name="group">The group to be added.</param>
    /// <exception cref="ArgumentNullException">If the <code>group</code> is null.</exception>
    public void AddGroup(Group group)
    {
      if (group == null) throw new ArgumentNullException("group");
      // Removing first lets a group replace an existing one with the same identifier. Add alone
      // would throw on the duplicate.
      groups.Remove(group.Identifier);
      groups.Add(group.Identifier, group);
    }

    /// <summary>
    /// Adds a Lap to the session.
    /// </summary>
    /// <param name="number">The number of the Lap.</param>
    /// <param name="time">The time of the Lap.</param>
    /// <param name="type">The lap type of the Lap. Use the <code>LapType</code> enumeration.</param>
    public abstract void AddLap(int number, long time, LapType type);

    /// <summary>
    /// Adds a channel to the session.
    /// </summary>
    /// <param name="channel">The channel to add.</param>
    /// <exception cref="ArgumentException">If there is another channel with the same number as the input and the input is not equal to that one.</exception>
    public void AddChannel(Channel channel)
    {
      if (channel == null) throw new ArgumentNullException("channel");
      if (channels.ContainsKey(channel.Id) && !channels[channel.Id].Equals(channel))
      {
        throw new ArgumentException("Channel.id = " + channel.Id + " is already added with different properties");
      }
      // An equal duplicate passes the check above and simply replaces the stored equal channel.
      channels[channel.Id] = channel;
    }

    /// <summary>
    /// Adds a parameter to the session.
    /// </summary>
    /// <param name="parameter">The parameter to add.</param>
    /// <exception cref="ArgumentException">If there is another parameter with the same number as the input and the input is not equal to that one.</exception>
    public void AddParameter(Parameter parameter)
    {
      // Validation runs before anything is stored. A parameter that fails is ignored, and the
      // session is left unchanged.
      if (!ValidityCheck.ValidateParameter(parameter, parametersByIdentifier, channels)) return;
      // If the parameter is null, the validation result decides whether this line is ever reached.
      var conversionId = parameter.Conversion.Identifier;
      // The conversion conflict check comes before any state change, so a throw here leaves groups
      // and parameters untouched.
      if(conversions.ContainsKey(conversionId) && !conversions[conversionId].Equals(parameter.Conversion)) throw new ArgumentException("Conversion '" + conversionId + " is already added with different properties");
      // A group is created on demand from the parameter's group name, so groups never need to be
      // added in advance.
      if(!groups.ContainsKey(parameter.Group)) groups.Add(parameter.Group, new Group(parameter.Group));
      // Dictionary.Add throws if the identifier is already present and validation lets it through.
      parametersByIdentifier.Add(parameter.Identifier, parameter);
      if(!conversions.ContainsKey(conversionId)) conversions.Add(conversionId, parameter.Conversion);

      // Add possible not added channels
      foreach (var pair in parameter.Channels)
      {
        // Channels already known by id are kept, even if the parameter's channel differs from the
        // stored one.
        if (!channels.ContainsKey(pair.Key))
        {
          channels.Add(pair.Key, pair.Value);
        }
      }
    }

    /// <summary>
    /// Builds a text parameter.
    /// </summary>
    /// <param name="group">The group of the parameter.</param>
    /// <param name="name">The name of the parameter.</param>
    /// <returns>a builder that can be configured to create a text parameter.</returns>
    public TextParameterBuilder BuildTextParameter(string group, string name)
    {
      return new TextParameterBuilder(this, group, name);
    }

    /// <summary>
    /// Builds a rational (a numeric parameter that has a linear conversion)
    /// </summary>
    /// <param name="group">The group of the parameter.</param>
    /// <param name="name">The name of the parameter.</param>
    /// <param name="physicalRange">The expected range of values that may need to be converted.</param>
    /// <returns>a builder that can be configured to create a rational parameter.</returns>
    public RationalParameterBuilder BuildRationalParameter(string group, string name, Range physicalRange)
    {
      return new RationalParameterBuilder(this, group, name, physicalRange);
    }

    /// <summary>
    /// Commits all added parameters and conversions in this writer to the session.
    /// </summary>
    /// <exception cref="SessionIOException">If there are no Parameters to commit.</exception>
    public abstract void CommitParameters();

    /// <summary>
    /// Writes one periodic sample to the session.
    /// </summary>
    /// <param name="channel">The channel to write to.</param>
    /// <param name="timestamp">The time that the record was sampled at.</param>
    /// <param name="count">The number of valid values in the data.</param>
    /// <param name="data">The data to add to this channel.</param>
    /// <exception cref="SessionIOException">If there is a problem writing to the file.</exception>
    /// <exception cref="ArgumentException">If the channel is not periodic.</exception>
    public void WritePeriodicData(Channel channel, long timestamp, int count, byte[] data)
    {
      // Only periodic channels are accepted. Any other data source is rejected before the write
      // reaches DoWritePeriodicData.
      if (channel.DataSource != DataSource.Periodic)
      {
        throw new ArgumentException("Channel is not Periodic: " + channel);
      }

      DoWritePeriodicData(channel.Id, timestamp, count, data);
    }

    /// <summary>
    /// Wrap the DoWritePeriodicData function.
    /// </summary>
    /// <param name="channelNumber">The channel to write to.</param>
    /// <param name="timestamp">The time that the record was sampled at.</param>
    /// <param name="count">The number of valid values in the data.</param>
    /// <param name="data">The data to add to this channel.</param>
    protected abstract void DoWritePeriodicData(
      uint channelNumber,
      long timestamp,
      int count,
      byte[] data);


    /// <summary>
    /// This is a convenience method, that takes care of encoding for you. Just pass in an array of values.
    /// This will allocate an encoder and a byte array to be able to write the periodic data. Other write methods
    /// allow passing of byte arrays and the value of passing in encoder objects allows for re-use and reduces
    /// memory allocation. Each value in the values array will be encoded to bytes using the data type for the channel
    /// and the encoding will use full 8 bits per byte.
    /// </summary>
    /// <param name="channel">The channel being written to</param>
    /// <param name="timestamp">The timestamp</param>
    /// <param name="values">The values to be written.</param>
    /// <param name="count">The number of valid values in the data. If not all values are valid for this sample, the
    ///                       count of valid values must be less than 16. This is a restriction of the file format.</param>
    /// <param name="byteOrder">The byte order</param>
    /// <exception cref="SessionIOException">If there is a problem writing to the file.</exception>
    /// <exception cref="ArgumentException">If any of the arguments do not meet the requested contraints.</exception>
    public void WritePeriodicValues(
        Channel channel,
        long timestamp,
        sbyte[] values,
        int count,
        ByteOrder byteOrder = ByteOrder.LittleEndian
      )
    {
      WritePeriodicData(
        channel,
        timestamp,
        count,
        Converter(channel, byteOrder).ConvertValues(values, count)
      );
    }

    /// <summary>
    /// This is a convenience method, that takes care of encoding for you. Just pass in an array of values.
    /// </summary>
    /// <param name="channel">The channel being written to</param>
    /// <param name="timestamp">The timestamp</param>
    /// <param name="values">The values to be written.</param>
    /// <param name="count">The number of valid values in the data. If not all values are valid for this sample, the
    ///                       count of valid values must be less than 16. This is a restriction of the file format.</param>
    /// <param name="byteOrder">The byte order</param>
    /// <exception cref="SessionIOException">If there is a problem writing to the file.</exception>
    /// <exception cref="ArgumentException">If any of the arguments do not meet the requested contraints.</exception>
    public void WritePeriodicValues(
        Channel channel,
        long timestamp,
        byte[] values,
        int count,
        ByteOrder byteOrder = ByteOrder.LittleEndian
      )
    {
      WritePeriodicData(
        channel,
        timestamp,
        count,
        Converter(channel, byteOrder).ConvertValues(values, count)
      );
    }

    /// <summary>
    /// This is a convenience method, that takes care of encoding for you. Just pass in an array of values.
    /// </summary>
    /// <param name="channel">The channel being written to</param>
    /// <param name="timestamp">The timestamp</param>
    /// <param name="values">The values to be written.</param>
    /// <param name="count">The number of valid values in the data. If not all values are valid for this sample, the
    ///                       count of valid values must be less than 16. This is a restriction of the file format.</param>
    /// <param name="byteOrder">The byte order</param>
    /// <exception cref="SessionIOException">If there is a problem writing to the file.</exception>
    /// <exception cref="ArgumentException">If any of the arguments do not meet the requested contraints.</exception>
    public void WritePeriodicValues(
        Channel channel,
        long timestamp,
        short[] values,
        int count,
        ByteOrder byteOrder = ByteOrder.LittleEndian
      )
    {
      WritePeriodicData(
        channel,
        timestamp,
        count,
        Converter(channel, byteOrder).ConvertValues(values, count)
      );
    }

    /// <summary>
    /// This is a convenience method, that takes care of encoding for you. Just pass in an array of values.
    /// </summary>
    /// <param name="channel">The channel being written to</param>
    /// <param name="timestamp">The timestamp</param>
    /// <param name="values">The values to be written.</param>
    /// <param name="count">The number of valid values in the data. If not all values are valid for this sample, the
    ///                       count of valid values must be less than 16. This is a restriction of the file format.</param>
    /// <param name="byteOrder">The byte order</param>
    /// <exception cref="SessionIOException">If there is a problem writing to the file.</exception>
    /// <exception cref="ArgumentException">If any of the arguments do not meet the requested contraints.</exception>
    public void WritePeriodicValues(
        Channel channel,
        long timestamp,
        ushort[] values,
        int count,
        ByteOrder byteOrder = ByteOrder.LittleEndian
      )
    {
      WritePeriodicData(
        channel,
        timestamp,
        count,
        Converter(channel, byteOrder).ConvertValues(values, count)
      );
    }

    /// <summary>
    /// This is a convenience method, that takes care of encoding for you. Just pass in an array of values.
    /// </summary>
    /// <param name="channel">The channel being written to</param>
    /// <param name="timestamp">The timestamp</param>
    /// <param name="values">The values to be written.</param>
    /// <param name="count">The number of valid values in the data. If not all values are valid for this sample, the
    ///                       count of valid values must be less than 16. This is a restriction of the file format.</param>
    /// <param name="byteOrder">The byte order</param>
    /// <exception cref="SessionIOException">If there is a problem writing to the file.</exception>
    /// <exception cref="ArgumentException">If any of the arguments do not meet the requested contraints.</exception>
    public void WritePeriodicValues(
        Channel channel,
        long timestamp,
        int[] values,
        int count,
        ByteOrder byteOrder = ByteOrder.LittleEndian
      )
    {
      WritePeriodicData(
        channel,
        timestamp,
        count,
        Converter(channel, byteOrder).ConvertValues(values, count)
      );
    }

    /// <summary>
    /// This is a convenience method, that takes care of encoding for you. Just pass in an array of values.
    /// </summary>
    /// <param name="channel">The channel being written to</param>
    /// <param name="timestamp">The timestamp</param>
    /// <param name="values">The values to be written.</param>
    /// <param name="count">The number of valid values in the data. If not all values are valid for this sample, the
    ///                       count of valid values must be less than 16. This is a restriction of the file format.</param>
    /// <param name="byteOrder">The byte order</param>
    /// <exception cref="SessionIOException">If there is a problem writing to the file.</exception>
    /// <exception cref="ArgumentException">If any of the arguments do not meet the requested contraints.</exception>
    public void WritePeriodicValues(
        Channel channel,
        long timestamp,
        uint[] values,
        int count,
        ByteOrder byteOrder = ByteOrder.LittleEndian
      )
    {
      WritePeriodicData(
        channel,
        timestamp,
        count,
        Converter(channel, byteOrder).ConvertValues(values, count)
      );
    }

    /// <summary>
    /// This is a convenience method, that takes care of encoding for you. Just pass in an array of values.
    /// </summary>
    /// <param name="channel">The channel being written to</param>
    /// <param name="timestamp">The timestamp</param>
    /// <param name="values">The values to be written.</param>
    /// <param name="count">The number of valid values in the data. If not all values are valid for this sample, the
    ///                       count of valid values must be less than 16. This is a restriction of the file format.</param>
    /// <param name="byteOrder">The byte order</param>
    /// <exception cref="SessionIOException">If there is a problem writing to the file.</exception>
    /// <exception cref="ArgumentException">If any of the arguments do not meet the requested contraints.</exception>
    public void WritePeriodicValues(
        Channel channel,
        long timestamp,
        float[] values,
        int count,
        ByteOrder byteOrder = ByteOrder.LittleEndian
      )
    {
      WritePeriodicData(
        channel,
        timestamp,
        count,
        Converter(channel, byteOrder).ConvertValues(values, count)
      );
    }

    /// <summary>
    /// A new converter is allocated on every call, built from the channel's data type and the
    /// requested byte order.
    /// </summary>
    private static DataConverter Converter(Channel channel, ByteOrder byteOrder)
    {
      return new DataConverter(channel.DataType, byteOrder);
    }

    /// <summary>
    /// Closes this SessionWriter and its associated resources.
    /// </summary>
    /// <param name="extension">The extension of output file</param>
    /// <exception cref="SessionIOException">If there is a compression or serialization error.</exception>
    public abstract void CloseSession(string extension = "ssn");

    public abstract void Dispose();
  }
}
