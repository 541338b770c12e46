/*
 * Read-only description of one output parameter of a function. It covers identity, description and
 * units, value limits and separate warning limits, display options, a conversion function name,
 * and raw encoding details such as byte order, bit shift, and data and error bit masks.
 */
using System;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionOutputParameter
    {
        string ApplicationName { get; }

        short BitShift { get; }
        
        ByteOrderType ByteOrder { get; }
        
        string ConversionFunctionName { get; }
        
        uint DataBitMask { get; }

        Guid DefinitionInstanceIdentifier { get; }

        string Description { get; }
        
        uint ErrorBitMask { get; }
        
        string FormatOverride { get; }
        
        string Identifier { get; }

        double MaximumValue { get; }
        
        double MinimumValue { get; }
        
        string Name { get; }
        
        double OffsetValue { get; }

        bool ShowInBrowser { get; }
        
        string Units { get; }

        double WarningMaximumValue { get; }
        
        double WarningMinimumValue { get; }
    }
}
