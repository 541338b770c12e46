namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// Whether a constant is a plain constant or a static value of a session.
    /// </summary>
    public enum ConstantType
    {
        Constant,
        Static,

        // The names the function editor uses, with the same values.
        Global = Constant,
        Default = Constant,
        Session = Static
    }
}
