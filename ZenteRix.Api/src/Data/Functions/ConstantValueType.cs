namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// Whether a constant holds a value or a scenario.
    /// </summary>
    public enum ConstantValueType
    {
        Value,
        Scenario,

        // The names the function editor uses, with the same values.
        Number = Value,
        String = Scenario
    }
}
