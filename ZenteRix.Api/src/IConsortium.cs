namespace ZenteRix.Api
{
    /// <summary>
    /// A consortium (team) that a licence names; sessions exported for it carry its id.
    /// </summary>
    public interface IConsortium
    {
        string Name { get; }

        uint Id { get; }
    }
}
