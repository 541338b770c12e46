/*
 * Defines serializable data for a function definition, its output targets and their output
 * parameters, plus a converter that builds that tree from IFunctionMetadata. The converter walks
 * the metadata, then each output target, then each output and its channels, and copies values into
 * new FunctionDefinitionOutputTarget and FunctionDefinitionOutputParameter objects nested under
 * the definition. The classes carry both Serializable and DataContract attributes, and only
 * members marked DataMember take part in data contract serialization. Small Create factories build
 * targets and parameters with only some members set.
 */
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Functions.Interfaces;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIDETIX.SqlRace.Functions.Types;


[Serializable]
[DataContract]
public class FunctionDefinition : IFunctionDefinition
{
    [DataMember]
    public string Location { get; set; }
    [DataMember]
    public Guid Id { get; set; }
    [DataMember]
    public string Identifier { get; set; }
    [DataMember]
    public string Description { get; set; }
    [DataMember]
    public string Name { get; set; }
    [DataMember]
    public string Units { get; set; }
    [DataMember]
    public string Format { get; set; }
    [DataMember]
    public int Layer { get; set; }
    [DataMember]
    public double DisplayMin { get; set; }
    [DataMember]
    public double DisplayMax { get; set; }
    [DataMember]
    public double WarningMin { get; set; }
    [DataMember]
    public double WarningMax { get; set; }
    [DataMember]
    public string ConversionFunctionName { get; set; }
    [DataMember]
    public double OffsetValue { get; set; }
    [DataMember]
    public uint DataBitMask { get; set; }
    [DataMember]
    public uint ErrorBitMask { get; set; }
    [DataMember]
    public bool IsAvailable { get; set; }
    [DataMember]
    public bool IsValid { get; set; }
    [DataMember]
    public FunctionType Type { get; set; }
    /// <summary>
    /// The converter does not set this, so a converted definition has null here until a caller
    /// assigns it.
    /// </summary>
    [DataMember]
    public List<uint> ChannelIds { get; set; }
    [DataMember]
    public List<FunctionDefinitionOutputTarget> OutputTargets { get; set; }

    /// <summary>
    /// This method converts FunctionMetadata to FunctionDefinition.
    /// </summary>
    public static IFunctionDefinition ConvertFunctionMetadataToFunctionDefinition(IFunctionMetadata functionMetadata, Guid key)
    {
        // Copies scalar fields one to one with two exceptions: Location is always empty, and Units
        // becomes "funits" when the metadata units are null or empty (units "" gives "funits",
        // "km/h" stays "km/h"). ChannelIds and CornerFrequency are not copied and stay null and 0.
        // A null functionMetadata throws NullReferenceException on the first read.
        FunctionDefinition functionDefinition = new FunctionDefinition
        {
            Id = key,
            Description = functionMetadata.Description,
            DataBitMask = functionMetadata.DataBitMask,
            ConversionFunctionName = functionMetadata.ConversionFunctionName,
            DisplayMax = functionMetadata.DisplayMax,
            DisplayMin = functionMetadata.DisplayMin,
            ErrorBitMask = functionMetadata.ErrorBitMask,
            Format = functionMetadata.Format,
            Identifier = functionMetadata.Identifier,
            IsAvailable = functionMetadata.IsAvailable,
            IsValid = functionMetadata.IsValid,
            Layer = functionMetadata.Layer,
            Location = String.Empty,
            Name = functionMetadata.Name,
            OffsetValue = functionMetadata.OffsetValue,
            Units = string.IsNullOrEmpty(functionMetadata.Units) ? "funits" : functionMetadata.Units,
            WarningMax = functionMetadata.WarningMax,
            WarningMin = functionMetadata.WarningMin,
            Type = functionMetadata.FunctionType,
            OutputTargets = new List<FunctionDefinitionOutputTarget>()
        };
        // Puts an empty list on the caller's metadata object in place of a null target list, so
        // the input is changed as a side effect and the loop below runs zero times.
        if (functionMetadata.OutputTargets == null)
        {
            functionMetadata.OutputTargets = new List<IFunctionOutputTarget>();
        }
        foreach (IFunctionOutputTarget ot in functionMetadata.OutputTargets)
        {
            FunctionDefinitionOutputTarget t = new FunctionDefinitionOutputTarget
            {
                ConnectionString = ot.ConnectionString,
                Identifier = ot.Identifier,
                Key = ot.Key,
                Type = ot.Type,
                OutputParameters = new List<FunctionDefinitionOutputParameter>()
            };
            // A null parameter list on the incoming target is also replaced in place, which leaves
            // that target holding an empty list after the call.
            if (ot.OutputParameters == null)
            {
                ot.OutputParameters = new List<IFunctionOutput>();
            }
            foreach (IFunctionOutput o in ot.OutputParameters)
            {
                // Channel ids are appended in ChannelList order. ChannelList has no null check, so
                // a null list throws NullReferenceException.
                FunctionDefinitionOutputParameter p = new FunctionDefinitionOutputParameter { ChannelIdList = new List<uint>() };
                foreach (IOutputChannel c in o.ChannelList)
                {
                    p.ChannelIdList.Add(c.ChannelId);
                }
                p.ApplicationName = o.ApplicationName;
                p.BitShift = o.BitShift;
                p.ByteOrder = o.ByteOrder;
                p.ConversionFunctionName = o.ConversionFunctionName;
                p.DataBitMask = o.DataBitMask;
                p.Description = o.Description;
                p.DisplayMax = o.DisplayMax;
                p.DisplayMin = o.DisplayMin;
                p.DisplayWarningMax = o.DisplayWarningMax;
                p.DisplayWarningMin = o.DisplayWarningMin;
                p.ErrorBitmask = o.ErrorBitmask;
                p.FormatOverride = o.FormatOverride;
                p.Identifier = o.Identifier;
                p.Interpolate = o.Interpolate;
                p.Name = o.Name;
                p.OffsetValue = o.OffsetValue;
                p.Rda = o.Rda;
                p.Value = o.Value;
                // Parameters and targets keep the order in which the metadata enumerates them.
                t.OutputParameters.Add(p);
            }
            functionDefinition.OutputTargets.Add(t);
        }
        return functionDefinition;
    }

    /// <summary>
    /// Without a DataMember attribute, data contract serialization skips this property. Binary
    /// serialization under Serializable still writes its backing field. The converter leaves it at
    /// 0.
    /// </summary>
    public double CornerFrequency { get; set; }
}

/// <summary>
/// Holds one output parameter. The converter fills every member from IFunctionOutput, while Create
/// sets only the name, identifier, description and an empty channel list.
/// </summary>
[Serializable]
[DataContract]
public sealed class FunctionDefinitionOutputParameter
{
    [DataMember]
    public string Name { get; set; }
    [DataMember]
    public string Identifier { get; set; }
    [DataMember]
    public string Description { get; set; }
    [DataMember]
    public double DisplayMax { get; set; }
    [DataMember]
    public double DisplayMin { get; set; }
    [DataMember]
    public double DisplayWarningMax { get; set; }
    [DataMember]
    public double DisplayWarningMin { get; set; }
    [DataMember]
    public uint DataBitMask { get; set; }
    [DataMember]
    public uint ErrorBitmask { get; set; }
    [DataMember]
    public double OffsetValue { get; set; }
    [DataMember]
    public string ConversionFunctionName { get; set; }
    [DataMember]
    public string ApplicationName { get; set; }
    [DataMember]
    public bool Rda { get; set; }
    [DataMember]
    public short BitShift { get; set; }
    [DataMember]
    public ByteOrderType ByteOrder { get; set; }
    [DataMember]
    public string FormatOverride { get; set; }
    [DataMember]
    public bool Interpolate { get; set; }
    [DataMember]
    public double Value { get; set; }
    [DataMember]
    public List<uint> ChannelIdList { get; set; }

    /// <summary>
    /// This method sets the identifier to the proper format by concatenating the Name and ApplicationGroup.
    /// </summary>
    public static FunctionDefinitionOutputParameter Create(string name, string applicationGroup)
    {
        // Passes an empty description, so both overloads go through a single construction path.
        return Create(name, applicationGroup, String.Empty);
    }

    /// <summary>
    /// This method sets the identifier to the proper format by concatenating the Name and ApplicationGroup and sets the description.
    /// </summary>
    public static FunctionDefinitionOutputParameter Create(string name, string applicationGroup, string description)
    {
        // The identifier is the name and group joined by a colon, so Create("Speed", "Chassis")
        // gives "Speed:Chassis". A null argument formats as empty, so a null group gives "Speed:".
        // ChannelIdList starts empty and every other member keeps its default.
        return new FunctionDefinitionOutputParameter
        {
            Description = description,
            Identifier = string.Format("{0}:{1}", name, applicationGroup),
            Name = name,
            ChannelIdList = new List<uint>()
        };
    }
}

[Serializable]
[DataContract]
public class FunctionDefinitionOutputTarget
{
    [DataMember]
    public Guid Key { get; set; }
    [DataMember]
    public string ConnectionString { get; set; }
    [DataMember]
    public string Identifier { get; set; }
    [DataMember]
    public List<FunctionDefinitionOutputParameter> OutputParameters { get; set; }
    [DataMember]
    public OutputType Type { get; set; }

    /// <summary>
    /// OutputParameters is left null and Type keeps its enum default, so callers must assign a list
    /// before adding parameters.
    /// </summary>
    public static FunctionDefinitionOutputTarget Create(Guid key, string connectionString, string identifier)
    {
        return new FunctionDefinitionOutputTarget
        {
            ConnectionString = connectionString,
            Key = key,
            Identifier = identifier
        };
    }

    /// <summary>
    /// Sets only the identifier, so Key is Guid.Empty and ConnectionString and OutputParameters are
    /// null.
    /// </summary>
    public static FunctionDefinitionOutputTarget Create(string identifier)
    {
        return new FunctionDefinitionOutputTarget
        {
            Identifier = identifier
        };
    }
}
