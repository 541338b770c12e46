/*
 * Creates a parameter fallback strategy bound to one session.
 */
namespace PRIDETIX.SqlRace.Domain
{
    internal interface IGetParameterFallbackStrategyFactory
    {
        IGetParameterFallbackStrategy Create(Session session);
    }
}
