namespace ZenteRix.Api.Model
{
    /// <summary>
    /// The stored settings of a parameter on a display (its named values).
    /// </summary>
    public sealed class ParameterModel : ModelBase
    {
    }
}
