using System.Collections.Generic;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Functions.Interfaces;

/// <summary>
/// What a function says about itself and its outputs; FunctionDefinition is built from it.
/// </summary>
public interface IFunctionMetadata
{
    string Identifier { get; }
    string Name { get; }
    string Description { get; }
    string Units { get; }
    string Format { get; }
    int Layer { get; }
    double DisplayMin { get; }
    double DisplayMax { get; }
    double WarningMin { get; }
    double WarningMax { get; }
    string ConversionFunctionName { get; }
    double OffsetValue { get; }
    uint DataBitMask { get; }
    uint ErrorBitMask { get; }
    bool IsAvailable { get; }
    bool IsValid { get; }
    FunctionType FunctionType { get; }
    List<IFunctionOutputTarget> OutputTargets { get; set; }
}
