/*
 * Series codes whose Description texts match the member names; 0 means none and 99 marks Unknown.
 */
namespace ZenteRix.Plugins.TelraVex.Types
{
    using System.ComponentModel;
    internal enum SeriesType
    {
        [Description("None")]
        None = 0,
        [Description("Cup")]
        Cup = 1,
        [Description("NXS")]
        NXS = 2,
        [Description("Trucks")]
        Trucks = 3,
        [Description("Unknown")]
        Unknown = 99
    }
}
