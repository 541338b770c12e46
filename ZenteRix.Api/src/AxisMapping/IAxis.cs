namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The x axis of a mapping.
    /// </summary>
    public interface IAxis
    {
    }
}
