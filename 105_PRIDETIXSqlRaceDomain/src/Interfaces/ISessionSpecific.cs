namespace PRIDETIX.SqlRace.Domain.Interfaces
{
    /// <summary>
    /// Marks a service that is resolved once per session context (ServiceLocator passes the
    /// ISessionContext as its constructor parameter).
    /// </summary>
    internal interface ISessionSpecific
    {
    }
}
