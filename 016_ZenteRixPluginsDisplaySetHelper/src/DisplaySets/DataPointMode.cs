/*
 * Data point modes, each with a Description display label; AllSamples is explicitly zero, so it is
 * the default.
 */
using System.ComponentModel;

namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
  public enum DataPointMode
  {
    [Description("All Samples")]
    AllSamples = 0,

    [Description("Fixed Frequency")]
    FixedFrequency,
    
    [Description("Fixed Sample Count")]
    FixedSampleCount,
  }
}
