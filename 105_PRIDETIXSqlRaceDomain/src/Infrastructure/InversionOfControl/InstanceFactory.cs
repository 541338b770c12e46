/*
 * Delegate that creates an object and receives the IocContainer as its input.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    internal delegate object InstanceFactory(IocContainer container);
}
