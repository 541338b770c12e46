namespace ZenteRix.Plugins.DisplaySetHelper.Interfaces
{
  /// <summary>
  /// Holds the timestamps and axis values for one plotted series, filled in over time and
  /// cloneable.
  /// </summary>
  public interface IDataSet : System.ICloneable
  {
    /// <summary>
    /// Get or Set whether the data set has finished being populated.
    /// </summary>
    bool IsCompleted { get; set; }

    /// <summary>
    /// Returns whether the data set is empty.
    /// </summary>
    bool IsEmpty { get; }

    /// <summary>
    /// Get or set the number of data points currently held by the data set.
    /// </summary>
    int NumDataPoints { get; set; }

    /// <summary>
    /// Returns an array of timestamps for each data point in the data set.
    /// </summary>
    long[] Timestamps { get; }

    /// <summary>
    /// Returns the array of x axis values for all data points in the data set.
    /// </summary>
    double[] XValues { get; }

    /// <summary>
    /// Returns the array of y axis values for all data points in the data set.
    /// </summary>
    double[] YValues { get; }
  }
}
