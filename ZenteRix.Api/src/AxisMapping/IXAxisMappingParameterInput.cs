namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// A parameter an x-axis mapping reads, known to the mapping by an alias.
    /// </summary>
    public interface IXAxisMappingParameterInput
    {
        string Alias { get; }

        string ParameterIdentifier { get; set; }
    }
}
