namespace ZenteRix.Api.AxisMapping
{
    public sealed class XAxisMappingParameterInput : IXAxisMappingParameterInput
    {
        public XAxisMappingParameterInput(string alias)
        {
            Alias = alias;
        }

        public string Alias { get; }

        public string ParameterIdentifier { get; set; }
    }
}
