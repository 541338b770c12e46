namespace ZenteRix.Api.Data.ParameterDataAccess
{
    /// <summary>
    /// How derived samples are given: as values.
    /// </summary>
    public enum DerivedValueNotation
    {
        ValueNotation
    }
}
