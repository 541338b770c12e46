namespace PRIDETIX.SqlRace.Domain.Interfaces
{
    /// <summary>
    /// Marks a service that is resolved once per connection context (ServiceLocator passes the
    /// ConnectionContextBase as its constructor parameter).
    /// </summary>
    internal interface IConnectionSpecific
    {
    }
}
