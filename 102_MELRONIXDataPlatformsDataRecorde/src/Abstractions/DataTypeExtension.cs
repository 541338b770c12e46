/*
 * Translates a streaming library DataType into the core configuration DataType member of the same
 * name, so that parameter and event definitions can be held in the recorder's own types.
 */
using MELRONIX.DataPlatforms.DataRecorder.Core.Contracts.Configuration;
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

internal static class DataTypeExtension
{
    public static DataType ConvertDataType(this MA.Streaming.OpenData.DataType dataType)
    {
        switch (dataType)
        {
            case MA.Streaming.OpenData.DataType.Bit:
                return DataType.Bit;
            case MA.Streaming.OpenData.DataType.Char:
                return DataType.Char;
            case MA.Streaming.OpenData.DataType.Short:
                return DataType.Short;
            case MA.Streaming.OpenData.DataType.Long:
                return DataType.Long;
            case MA.Streaming.OpenData.DataType.LongLong:
                return DataType.LongLong;
            case MA.Streaming.OpenData.DataType.UnsignedChar:
                return DataType.UnsignedChar;
            case MA.Streaming.OpenData.DataType.UnsignedShort:
                return DataType.UnsignedShort;
            case MA.Streaming.OpenData.DataType.UnsignedLong:
                return DataType.UnsignedLong;
            case MA.Streaming.OpenData.DataType.Float:
                return DataType.Float;
            default:
                // Only the nine listed members are mapped. Any other source value throws here, so
                // the parameter or event definition that carries it fails to convert.
                throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null);
        }
    }
}
