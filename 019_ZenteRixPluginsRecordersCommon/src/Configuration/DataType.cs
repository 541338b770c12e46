/*
 * Sample data types a signal or parameter declares; passed unchanged into channel creation and
 * ChannelDataInfo.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration
{
    public enum DataType
    {
        Packed,
        Char,
        Short,
        Int,
        LLong,
        Float,
        Double,
        UShort,
        UInt,
        TripleFloat,
        STRING
    }
}
