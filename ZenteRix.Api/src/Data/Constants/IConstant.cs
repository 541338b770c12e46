namespace ZenteRix.Api.Data.Constants
{
    /// <summary>
    /// A constant of a session.
    /// </summary>
    public interface IConstant
    {
        string Name { get; }

        object Value { get; }
    }
}
