namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// Names one property of one parameter by the parameter's identifier and the property's name.
    /// </summary>
    public sealed class ParameterPropertyDetails
    {
        public ParameterPropertyDetails(string identifier, string propertyName)
        {
            Identifier = identifier;
            PropertyName = propertyName;
        }

        /// <summary>
        /// The identifier of the parameter.
        /// </summary>
        public string Identifier { get; }

        public string PropertyName { get; }
    }
}
