using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    /// <summary>
    /// Factory to create new parameter data access objects
    /// </summary>
    internal interface IPdaFactory
    {
        /// <summary>
        /// Registers the specified factory bits that understand the PDA object.
        /// </summary>
        /// <param name="factory">Factory that when called creates the wrapper.</param>
        void RegisterFactory(Func<Session, string, ParameterDataAccessBase> factory);

        /// <summary>
        /// Creates a parameter data access object by using the registered factory.
        /// </summary>
        ParameterDataAccessBase CreatePda(Session session, string identifier);
    }
}
