namespace ZenteRixSessionApi
{
  /// <summary>
  /// Channel.
  /// </summary>
  /// <param name="id">Id of the channel.</param>
  /// <param name="interval">Interval in nanoseconds.</param>
  /// <param name="dataSource">Data source.</param>
  /// <param name="dataType">Data type. If none is specified the floating point 32 bit is chosen.</param>
  /// <exception cref="System.ArgumentException">If <code>dataType</code> is not specified.</exception>
  public sealed class Channel
  {
    /// <summary>
    /// The data type used if none is specified.
    /// </summary>
    public const DataType DefaultDataType = DataType.FloatingPoint32Bit;

    /// <summary>
    /// One second expressed in nanoseconds, the unit of Interval.
    /// </summary>
    internal const long OneSecondInterval = 1000000000;

    private readonly uint id;
    private readonly long interval;
    private readonly DataSource dataSource;
    private readonly DataType dataType;

    /// <summary>
    /// Channel.
    /// </summary>
    /// <param name="id">Id of the channel.</param>
    /// <param name="interval">Interval in nanoseconds.</param>
    /// <param name="dataSource">Data source.</param>
    /// <param name="dataType">Data type. If none is specified the floating point 32 bit is chosen.</param>
    /// <exception cref="System.ArgumentException">If <code>dataType</code> is not specified.</exception>
    public Channel(uint id, long interval, DataSource dataSource, DataType dataType = DataType.FloatingPoint32Bit)
    {
      // The caller must name a real data type. Omitting the argument gives FloatingPoint32Bit, but
      // passing Unknown explicitly throws.
      if (dataType == DataType.Unknown)
      {
        throw new System.ArgumentException(
          "dataType cannot be Unknown for a new Channel.",
          "dataType"
        );
      }
      this.id = id;
      this.interval = interval;
      this.dataSource = dataSource;
      this.dataType = dataType;
    }

    /// <summary>
    /// Id of this channel.
    /// </summary>
    public uint Id
    {
      get { return id; }
    }

    /// <summary>
    /// Interval of this channel in nanoseconds.
    /// </summary>
    public long Interval
    {
      get { return interval; }
    }

    /// <summary>
    /// Frequency of this channel in Hz.
    /// </summary>
    public double Frequency
    {
      // Frequency in Hz is one second divided by the interval in nanoseconds. For example, an
      // interval of 10,000,000 ns gives 1e9 / 1e7 = 100 Hz. A zero interval gives infinity,
      // because the division is done in double.
      get { return OneSecondInterval / (double)interval; }
    }

    /// <summary>
    /// Data source of this channel.
    /// </summary>
    public DataSource DataSource
    {
      get { return dataSource; }
    }

    /// <summary>
    /// Data type of this channel.
    /// </summary>
    public DataType DataType
    {
      get { return dataType; }
    }

    /// <summary>
    /// Two channels are equal when their id, interval, data source and data type all match. The
    /// session uses this to tell a harmless re-add from a conflicting one.
    /// </summary>
    private bool Equals(Channel other)
    {
      return
        id == other.id && interval == other.interval &&
        Equals(dataSource, other.dataSource) && Equals(dataType, other.dataType);
    }

    /// <summary>
    /// Comparing to object.
    /// </summary>
    /// <param name="obj">What to compare to.</param>
    /// <returns>True if 'this' is the same as 'obj'.</returns>
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is Channel && Equals((Channel) obj);
    }

    /// <summary>
    /// Creates a hash value for this channel.
    /// </summary>
    /// <returns>the hash value of 'this'.</returns>
    public override int GetHashCode()
    {
      // The hash mixes the same four fields that Equals compares, so equal channels hash alike.
      int hashCode = (int) id;
      hashCode = (hashCode*397) ^ interval.GetHashCode();
      hashCode = (hashCode*397) ^ dataSource.GetHashCode();
      hashCode = (hashCode*397) ^ dataType.GetHashCode();
      return hashCode;
    }

    /// <summary>
    /// Equality operator.
    /// </summary>
    /// <param name="left">Left hand side.</param>
    /// <param name="right">Right hand side.</param>
    /// <returns>True if the left hand side is equal to the right hand side.</returns>
    public static bool operator ==(Channel left, Channel right)
    {
      // This calls object.Equals(object, object), which handles nulls before the overridden Equals
      // runs.
      return Equals(left, right);
    }

    /// <summary>
    /// Inequality operator.
    /// </summary>
    /// <param name="left">Left hand side.</param>
    /// <param name="right">Right hand side.</param>
    /// <returns>True if the left hand side is not equal to the right hand side.</returns>
    public static bool operator !=(Channel left, Channel right)
    {
      return !Equals(left, right);
    }

    /// <summary>
    /// Stringify this channel.
    /// </summary>
    /// <returns>Returns a string that represents this instance.</returns>
    public override string ToString()
    {
      return string.Format("Id: {0}, Interval: {1}, DataSource: {2}, DataType: {3}",
        id, interval, dataSource, dataType);
    }
  }
}
