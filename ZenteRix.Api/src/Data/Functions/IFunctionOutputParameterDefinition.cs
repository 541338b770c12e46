namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// An output parameter of a function, as its editor changes it.
    /// </summary>
    public interface IFunctionOutputParameterDefinition
    {
        string Name { get; set; }

        string Identifier { get; }

        string ApplicationName { get; }

        string ConversionFunctionName { get; }

        string Description { get; set; }

        string FormatOverride { get; set; }

        string MaximumValue { get; set; }

        string MinimumValue { get; set; }

        string Units { get; set; }
    }
}
