/*
 * Describes one model output: name, unit, timestamp and status strings, display format, integer
 * minimum and maximum, conversion function, offset, and data and error bitmasks.
 */
namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public interface IModelOutputDescriptor
{
    string Name { get; }
    string Unit { get; }
    string InputTimestamps { get; }
    string OutputTimestamps { get; }
    string Status { get; }
    string DisplayFormat { get; }
    int MinValue { get; }
    int MaxValue { get; }
    string ConversionFunc { get; }
    int OffsetValue { get; }
    int DataBitmask { get; }
    int ErrorBitmask { get; }
}
