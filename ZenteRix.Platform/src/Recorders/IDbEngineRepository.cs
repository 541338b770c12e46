namespace ZenteRix.Platform.Recorders
{
    /// <summary>
    /// The database engines SQL Race sessions are stored in, found by name.
    /// </summary>
    public interface IDbEngineRepository
    {
        /// <summary>
        /// The engine the identifier names (case ignored); the default engine when it names none.
        /// </summary>
        IDbEngine GetDbEngineFromIdentifierOrDefault(string identifier);
    }
}
