/*
 * Declares a factory that registers creators by version and database engine and returns instances
 * for a connection context, a session context or an explicit version.
 */
using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    interface IVersionSpecificDalFactory
    {
        T GetInstance<T>(ConnectionContextBase connectionContext);

        /// <summary>
        /// The TV : T constraint makes every registered creator yield a value assignable to T.
        /// </summary>
        void RegisterFactory<T, TV>(Version version, DbEngine dbEngine, Func<ConnectionContextBase, TV> instanceFactory) where TV : T;

        T GetInstance<T>(ISessionContext sessionContext);

        T GetInstance<T>(Version version, ConnectionContextBase connectionContext);
    }
}
