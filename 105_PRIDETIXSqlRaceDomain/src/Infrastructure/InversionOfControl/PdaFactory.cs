/*
 * Holds one shared list of delegates that build parameter data access objects. A request tries
 * each delegate in registration order with the session and identifier and returns the first
 * non-null result. It returns null when every delegate declines or none is registered.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    using System;
    using System.Collections.Generic;

    internal class PdaFactory : IPdaFactory
    {

        private static readonly IPdaFactory PdaFactoryInstance = new PdaFactory();

        private readonly List<Func<Session, string, ParameterDataAccessBase>> registeredFactories;

        private PdaFactory()
        {
            registeredFactories = new List<Func<Session, string, ParameterDataAccessBase>>();
        }

        public static IPdaFactory Instance => PdaFactoryInstance;

        public void RegisterFactory(Func<Session, string, ParameterDataAccessBase> factory)
        {
            registeredFactories.Add(factory);
        }

        public ParameterDataAccessBase CreatePda(Session session, string identifier)
        {
            foreach (var factory in registeredFactories)
            {
                var pda = factory(session, identifier);

                if (pda != null)
                {
                    return pda;
                }
            }

            return null;
        }
    }
}
