namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Wraps a public session in the engine-internal view of it.
    /// </summary>
    internal interface ISessionInternalProxyFactory
    {
        ISessionInternal Create(ISession session);
    }
}
