namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Makes the error data service of a session.
    /// </summary>
    internal sealed class ErrorDataServiceFactory : IErrorDataServiceFactory
    {
        public IErrorDataService Create(Session session)
        {
            return new ErrorDataService(session);
        }
    }
}
