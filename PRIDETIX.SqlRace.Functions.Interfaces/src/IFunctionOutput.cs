using System.Collections.Generic;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Functions.Interfaces;

/// <summary>
/// One output parameter of a function with its display, warning, masking and byte layout settings
/// and the channels that carry it.
/// </summary>
public interface IFunctionOutput
{
    string Name { get; }
    string Identifier { get; }
    string Description { get; }
    string ApplicationName { get; }
    double DisplayMax { get; }
    double DisplayMin { get; }
    double DisplayWarningMax { get; }
    double DisplayWarningMin { get; }
    uint DataBitMask { get; }
    uint ErrorBitmask { get; }
    double OffsetValue { get; }
    string ConversionFunctionName { get; }
    bool Rda { get; }
    short BitShift { get; }
    ByteOrderType ByteOrder { get; }
    string FormatOverride { get; }
    bool Interpolate { get; }
    double Value { get; }
    IEnumerable<IOutputChannel> ChannelList { get; }
}
