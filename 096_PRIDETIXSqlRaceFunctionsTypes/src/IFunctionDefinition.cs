/*
 * Describes the shape of a function definition: identity, display and warning ranges, bit masks,
 * conversion settings, channel ids and output targets. FunctionDefinition implements it, and the
 * converter returns this interface type. Every member is read-write, so any holder can change any
 * value, including swapping out the list references.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Functions.Types;

public interface IFunctionDefinition
{
    string Location { get; set; }
    Guid Id { get; set; }
    string Identifier { get; set; }
    string Description { get; set; }
    string Name { get; set; }
    string Units { get; set; }
    string Format { get; set; }
    int Layer { get; set; }
    double DisplayMin { get; set; }
    double DisplayMax { get; set; }
    double WarningMin { get; set; }
    double WarningMax { get; set; }
    string ConversionFunctionName { get; set; }
    double OffsetValue { get; set; }
    uint DataBitMask { get; set; }
    uint ErrorBitMask { get; set; }
    bool IsAvailable { get; set; }
    bool IsValid { get; set; }
    FunctionType Type { get; set; }
    List<uint> ChannelIds { get; set; }
    List<FunctionDefinitionOutputTarget> OutputTargets { get; set; }
    /// <summary>
    /// CornerFrequency is part of this contract even though FunctionDefinition leaves it out of
    /// data contract serialization.
    /// </summary>
    double CornerFrequency { get; set; }
}
