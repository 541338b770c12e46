/*
 * Creates an error data service bound to one session.
 */
namespace PRIDETIX.SqlRace.Domain
{
    internal interface IErrorDataServiceFactory
    {
        IErrorDataService Create(Session session);
    }
}
