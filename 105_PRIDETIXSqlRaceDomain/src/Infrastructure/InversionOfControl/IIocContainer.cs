using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    /// <summary>
    /// An interface that represents a IOC container that can be used to perform dependency injection.
    /// </summary>
    internal interface IIocContainer : IDisposable
    {
        /// <summary>
        /// Registers the generic interface with corresponding implementation type.
        /// </summary>
        /// <typeparam name="TFrom">Generic type that represents the interface.</typeparam>
        /// <typeparam name="TTo">Generic type that represents the implementation of the <see cref="TFrom"/> interface.</typeparam>
        void RegisterType<TFrom, TTo>()
            where TTo : TFrom;

        /// <summary>
        /// Registers the generic interface with instantiated instance.
        /// </summary>
        /// <param name="instance">An instantiated instance.</param>
        /// <typeparam name="TInterface">Generic type that represents the interface.</typeparam>
        void RegisterInstance<TInterface>(TInterface instance);

        /// <summary>
        /// Named registration; resolve it with Resolve&lt;T&gt;(string name).
        /// </summary>
        void RegisterInstance<TInterface>(string name, TInterface instance);

        /// <summary>
        /// Resolves the instance that was previously registered.
        /// </summary>
        /// <typeparam name="T">Generic type that represents the registered instance.</typeparam>
        /// <returns>The instance.</returns>
        T Resolve<T>();

        /// <summary>
        /// Resolves a named instance that was previously registered.
        /// </summary>
        /// <typeparam name="T">Generic type that represents the registered instance.</typeparam>
        /// <returns>The instance.</returns>
        T Resolve<T>(string name);

        /// <summary>
        /// Resolves the instance using multiple registrations 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        IEnumerable<T> ResolveAll<T>();

        /// <summary>
        /// Registers the Factory.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="instanceFactory"></param>
        void RegisterFactory<T>(Func<IIocContainer, object> instanceFactory);

        /// <summary>
        /// Resolves an instance that is scoped to the session context.
        /// </summary>
        T Resolve<T>(SessionContext sessionContext);

        /// <summary>
        /// Resolves an instance that is scoped to the connection context.
        /// </summary>
        T Resolve<T>(ConnectionContextBase context);

        /// <summary>
        /// Drops every instance cached for the context key, so the next resolve creates a new one.
        /// </summary>
        void DiscardInstancesForContext(string contextKey);
    }
}
