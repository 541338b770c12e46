using System.Collections;
using System.Collections.Generic;

namespace ZenteRixSessionApi
{
  using System;
  using IDictionary = System.Collections.Generic.IDictionary<string, string>;
  using ReadOnlyDictionary = System.Collections.ObjectModel.ReadOnlyDictionary<string, string>;

  /// <summary>
  /// A session reader provides access to data samples from readable data sources such as Atlas Site Unit files and Medallion streams.
  /// </summary>
  /// <remarks>
  /// Atlas Site Unit files have file extensions .mdfa and .mdfr.
  /// </remarks>
  public abstract class BaseSessionReader : ISessionReader
  {
    /// <summary>
    /// Laps keep the order in which AddLap was called, and the indexer reads them by that position.
    /// </summary>
    private readonly List<Lap> laps = new List<Lap>();
    /// <summary>
    /// Channels are keyed by Channel.Id. AddChannel throws when an id is added a second time with
    /// a channel that differs from the stored one; an equal channel is accepted.
    /// </summary>
    private readonly IDictionary<uint, Channel> channels = new Dictionary<uint, Channel>();
    /// <summary>
    /// Conversions are keyed by identifier. The first conversion added for an identifier is kept,
    /// and later ones with that identifier are skipped without an error.
    /// </summary>
    private readonly IDictionary<string, Conversion> conversions = new Dictionary<string, Conversion>();
    /// <summary>
    /// Parameters are keyed by identifier. AddParameter skips a duplicate identifier without an
    /// error.
    /// </summary>
    private readonly IDictionary<string, Parameter> parametersByIdentifier = new Dictionary<string, Parameter>();
    private readonly IDictionary<string, VirtualParameter> virtualParametersByIdentifier = new Dictionary<string, VirtualParameter>();
    /// <summary>
    /// This field is the non-generic IDictionary, so SessionItems exposes a mutable map. Callers
    /// can add entries through it and bypass the null checks in AddSessionDetail.
    /// </summary>
    private readonly IDictionary sessionItems = new Dictionary<string, string>();
    
    /// <summary>
    /// Gets a list of data samples from a certain parameter within a given time range.
    /// </summary>
    /// <param name="identifier">The parameter identifier.</param>
    /// <param name="startTime">The start of the time range.</param>
    /// <param name="endTime">The end of the time range.</param>
    /// <returns>An array of calibrated data samples from the supplied parameter, within the supplied time interval.</returns>
    public abstract DataPoint[] GetSamples(string identifier, long startTime, long endTime);

    /// <summary>
    /// Gets a list of data samples from a certain channel within a given time range.
    /// </summary>
    /// <param name="identifier">The parameter identifier.</param>
    /// <param name="channelId">The channel id.</param>
    /// <param name="startTime">The start of the time range.</param>
    /// <param name="endTime">The end of the time range.</param>
    /// <returns>An array of calibrated data samples from the supplied channel, within the supplied time interval.</returns>
    public abstract DataPoint[] GetSamples(string identifier, uint channelId, long startTime, long endTime);

    /// <summary>
    /// Gets a list of data points from a certain parameter within a given time range.
    /// </summary>
    /// <param name="identifier">The parameter identifier.</param>
    /// <param name="startTime">The start of the time range.</param>
    /// <param name="endTime">The end of the time range.</param>
    /// <param name="frequency">The converted data frequency.</param>
    /// <returns>An array of calibrated data points from the supplied parameter, within the supplied time interval.</returns>
    public abstract DataPoint[] GetData(string identifier, long startTime, long endTime, Frequency frequency, bool interpolate = false);

    /// <summary>
    /// Gets a list of data points from a certain channel within a given time range.
    /// </summary>
    /// <param name="identifier">The parameter identifier.</param>
    /// <param name="channelId">The channel id.</param>
    /// <param name="startTime">The start of the time range.</param>
    /// <param name="endTime">The end of the time range.</param>
    /// <param name="frequency">The converted data frequency.</param>
    /// <returns>An array of calibrated data points from the supplied channel, within the supplied time interval.</returns>
    public abstract DataPoint[] GetData(string identifier, uint channelId, long startTime, long endTime, Frequency frequency, bool interpolate = false);

    /// <summary>
    /// Gets a list of combined data from the same channel within a given time range.
    /// </summary>
    /// <param name="identifier">The parameter identifier.</param>
    /// <param name="startTime">The start of the time range.</param>
    /// <param name="endTime">The end of the time range.</param>
    /// <param name="values">A reference to a double array holding the calibrated values.</param>
    /// <param name="statuses">A reference to an unsigned short array holding the sample status flags.</param>
    /// <param name="timestamps">A reference to a signed long array holding the timestamps</param>
    public abstract void GetSamples(string identifier, long startTime, long endTime, out double[] values,
      out ushort[] statuses, out long[] timestamps);

    /// <summary>
    /// Gets a list of combined data from the same channel within a given time range.
    /// </summary>
    /// <param name="identifier">The parameter identifier.</param>
    /// <param name="channelId">The channel id.</param>
    /// <param name="startTime">The start of the time range.</param>
    /// <param name="endTime">The end of the time range.</param>
    /// <param name="values">A reference to a double array holding the calibrated values.</param>
    /// <param name="statuses">A reference to an unsigned short array holding the sample status flags.</param>
    /// <param name="timestamps">A reference to a signed long array holding the timestamps</param>
    public abstract void GetSamples(string identifier, uint channelId, long startTime, long endTime,
      out double[] values, out ushort[] statuses, out long[] timestamps);

    /// <summary>
    /// Gets a list of combined data from the same channel within a given time range.
    /// </summary>
    /// <param name="identifier">The parameter identifier.</param>
    /// <param name="startTime">The start of the time range.</param>
    /// <param name="endTime">The end of the time range.</param>
    /// <param name="values">A reference to a double array holding the calibrated values.</param>
    /// <param name="statuses">A reference to an unsigned short array holding the sample status flags.</param>
    /// <param name="timestamps">A reference to a signed long array holding the timestamps</param>
    public abstract void GetData(string identifier, long startTime, long endTime, Frequency frequency,
      out double[] values, out ushort[] statuses, out long[] timestamps, bool interpolate = false);

    /// <summary>
    /// Gets a list of combined data from the same channel within a given time range.
    /// </summary>
    /// <param name="identifier">The parameter identifier.</param>
    /// <param name="channelId">The channel id.</param>
    /// <param name="startTime">The start of the time range.</param>
    /// <param name="endTime">The end of the time range.</param>
    /// <param name="values">A reference to a double array holding the calibrated values.</param>
    /// <param name="statuses">A reference to an unsigned short array holding the sample status flags.</param>
    /// <param name="timestamps">A reference to a signed long array holding the timestamps</param>
    public abstract void GetData(string identifier, uint channelId, long startTime, long endTime,
      Frequency frequency, out double[] values, out ushort[] statuses, out long[] timestamps,
      bool interpolate = false);

    /// <summary>
    /// Gets the list of laps in the session.
    /// </summary>
    public IEnumerable<Lap> Laps
    {
      // The live list is returned. A caller that casts it back to List<Lap> can change the
      // session's laps.
      get { return laps; }
    }

    /// <summary>
    /// Gets the lap with specified index
    /// </summary>
    public Lap this[int index]
    {
      get
      {
        // This check only guards indexes past the end. A negative index still reaches the list and
        // throws ArgumentOutOfRangeException.
        if (laps.Count <= index) return null;
        return laps[index];
      }
    }

    /// <summary>
    /// Gets the list of channels.
    /// </summary>
    public IReadOnlyDictionary<uint, Channel> Channels
    {
      // The cast works because Dictionary implements IReadOnlyDictionary. The result is the live
      // dictionary, not a copy.
      get { return (IReadOnlyDictionary<uint, Channel>)channels; }
    }

    /// <summary>
    /// Gets the list of conversions.
    /// </summary>
    public IReadOnlyDictionary<string, Conversion> Conversions
    {
      get { return (IReadOnlyDictionary<string, Conversion>)conversions; }
    }

    /// <summary>
    /// Gets the list of parameters.
    /// </summary>
    public IEnumerable<Parameter> Parameters
    {
      // This is a live view over the dictionary values, so it reflects parameters added later.
      get { return parametersByIdentifier.Values; }
    }

    /// <summary>
    /// Gets the list of parameters indexed by parameter identifier.
    /// </summary>
    public IReadOnlyDictionary<string, Parameter> ParametersByIdentifier
    {
      get { return (IReadOnlyDictionary<string, Parameter>)parametersByIdentifier; }
    }

    /// <summary>
    /// Gets the list of virtual parameters.
    /// </summary>
    public IEnumerable<VirtualParameter> VirtualParameters
    {
      get { return virtualParametersByIdentifier.Values; }
    }

    /// <summary>
    /// Gets the list of virtual parameters indexed by parameter identifier.
    /// </summary>
    public IReadOnlyDictionary<string, VirtualParameter> VirtualParametersByIdentifier
    {
      get { return (IReadOnlyDictionary<string, VirtualParameter>)virtualParametersByIdentifier; }
    }

    /// <summary>
    /// Gets the session items.
    /// </summary>
    public IDictionary SessionItems
    {
      get { return sessionItems; }
    }

    /// <summary>
    /// Gets or sets session detail.
    /// </summary>
    public ISessionDetail SessionDetail { get; set; }

    /// <summary>
    /// Gets the start time of the session.
    /// </summary>
    public long StartTime { get; protected set; }

    /// <summary>
    /// Gets the end time of the session.
    /// </summary>
    public long EndTime { get; protected set; }

    /// <summary>
    /// Close Session
    /// </summary>
    public abstract void CloseSession();

    public abstract void Dispose();

    /// <summary>
    /// Add a lap to the list of laps in the session.
    /// </summary>
    /// <param name="lap">The lap to add the list of laps.</param>
    protected void AddLap(Lap lap)
    {
      if (lap == null) throw new ArgumentNullException("lap");
      laps.Add(lap);
    }

    /// <summary>
    /// Add a session detail to the list of session items in the session.
    /// </summary>
    /// <param name="name">Session item name.</param>
    /// <param name="value">Session item value.</param>
    protected void AddSessionDetail(string name, string value)
    {
      if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name", "Session item name can not be null or empty.");
      if (value == null) throw new ArgumentNullException("value", "Session item value can not be null.");
      // IDictionary.Add throws on a duplicate name, so each session item name can be added only
      // once.
      sessionItems.Add(name, value);
    }

    /// <summary>
    /// Add a channel to the list of channels in the session.
    /// </summary>
    /// <param name="channel">The channel to be added to the list of channels.</param>
    protected void AddChannel(Channel channel)
    {
      if (channel == null) throw new ArgumentNullException("channel", "Channel can not be null.");
      // An unequal duplicate id gets a descriptive message here. An equal duplicate keeps the
      // stored channel.
      if (channels.ContainsKey(channel.Id) && !channels[channel.Id].Equals(channel))
      {
        throw new ArgumentException("Channel.id = " + channel.Id + " is already added with different properties");
      }
      if (!channels.ContainsKey(channel.Id))
      {
        channels.Add(channel.Id, channel);
      }
    }

    /// <summary>
    /// Add a rational conversion to the list of conversions in the session.
    /// </summary>
    /// <param name="conversion">The conversion to be added.</param>
    /// <exception cref="ArgumentNullException">if the conversion is null.</exception>
    /// <exception cref="ConversionParameterException">If the lowerRange is greater than higherRange or an error detected when validating parameters.</exception>
    protected void AddRationalConversion(RationalConversion conversion)
    {
      if (conversion == null) throw new ArgumentNullException("conversion", "Rational conversion can not be null.");
      if (conversion.Coefficients == null) throw new ArgumentNullException("conversion", "Rational conversion coefficients cannot be null.");
      // Conversions that fail validation are dropped without an error.
      if (!ValidityCheck.ValidateConversion(conversion)) return;
      // A conflicting definition under an existing identifier is ignored, and the stored one wins.
      if (conversions.ContainsKey(conversion.Identifier) && !conversions[conversion.Identifier].Equals(conversion)) return;
      if (!conversions.ContainsKey(conversion.Identifier))
      {
        conversions.Add(conversion.Identifier, conversion);
      }
    }

    /// <summary>
    /// Add a text conversion to the list of conversions in the session.
    /// </summary>
    /// <param name="conversion">The conversion to be added.</param>
    protected void AddTextConversion(TextConversion conversion)
    {
      if (conversion == null) throw new ArgumentNullException("conversion", "Text conversion can not be null.");
      if (conversion.LookupTable == null) throw new ArgumentNullException("conversion", "lookupTable cannot be null, but can be empty");
      if (conversion.DefaultValue == null) throw new ArgumentNullException("conversion", "defaultValue cannot be null, but can be empty");
      if (!ValidityCheck.ValidateConversion(conversion)) return;
      if (conversions.ContainsKey(conversion.Identifier) && !conversions[conversion.Identifier].Equals(conversion)) return;
      if (!conversions.ContainsKey(conversion.Identifier))
      {
        conversions.Add(conversion.Identifier, conversion);
      }
    }

    /// <summary>
    /// Add a table conversion to the list of conversions in the session.
    /// </summary>
    /// <param name="conversion">The conversion to be added.</param>
    protected void AddTableConversion(TableConversion conversion)
    {
      if (conversion == null) throw new ArgumentNullException("conversion", "Table conversion can not be null.");
      if (conversion.RawValues == null) throw new ArgumentNullException("conversion", "Table conversion raw values can not be null.");
      if (conversion.CalibratedValues == null) throw new ArgumentNullException("conversion", "Table conversion calibrated values can not be null.");
      // Unlike the rational and text paths, table conversions skip
      // ValidityCheck.ValidateConversion.
      if (conversions.ContainsKey(conversion.Identifier) && !conversions[conversion.Identifier].Equals(conversion)) return;
      if (!conversions.ContainsKey(conversion.Identifier))
      {
        conversions.Add(conversion.Identifier, conversion);
      }
    }

    /// <summary>
    /// Add a formula conversion to the list of conversions in the session.
    /// </summary>
    /// <param name="conversion">The conversion to be added.</param>
    protected void AddFormulaConversion(FormulaConversion conversion)
    {
      if (conversion == null) throw new ArgumentNullException("conversion", "Formula conversion can not be null.");
      if (String.IsNullOrEmpty(conversion.Formula)) throw new ArgumentNullException("conversion", "Formula conversion can not be null or empty.");
      // Formula conversions also skip ValidityCheck.ValidateConversion.
      if (conversions.ContainsKey(conversion.Identifier) && !conversions[conversion.Identifier].Equals(conversion)) return;
      if (!conversions.ContainsKey(conversion.Identifier))
      {
        conversions.Add(conversion.Identifier, conversion);
      }
    }

    /// <summary>
    /// Add a virtual parameter to the list of virtual parameters in the session.
    /// </summary>
    /// <param name="virtualParameter">The virtual parameter to be added.</param>
    protected void AddVirtualParameter(VirtualParameter virtualParameter)
    {
      if (virtualParameter == null) throw new ArgumentNullException("virtualParameter");
      if (virtualParametersByIdentifier.ContainsKey(virtualParameter.Identifier)) throw new ArgumentException("VirtualParameter.Identifier = \"" + virtualParameter.Identifier + "\" is already added", "virtualParameter");
      virtualParametersByIdentifier.Add(virtualParameter.Identifier, virtualParameter);
    }

    /// <summary>
    /// Add a parameter to the list of parameters in the session.
    /// </summary>
    /// <param name="parameter">The parameter to be added.</param>
    protected void AddParameter(Parameter parameter)
    {
      // No null check comes first, so a null parameter throws NullReferenceException here.
      if (parametersByIdentifier.ContainsKey(parameter.Identifier)) return;
      // Validation receives the current parameters and channels, so a parameter can only pass
      // against channels added before it.
      if (!ValidityCheck.ValidateParameter(parameter, parametersByIdentifier, channels)) return;
      parametersByIdentifier.Add(parameter.Identifier, parameter);
    }
  }
}
