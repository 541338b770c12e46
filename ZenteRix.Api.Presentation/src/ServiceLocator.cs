using System;
using Autofac;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// The program's container for objects that WPF creates itself (validation rules, markup) and so cannot be handed
    /// their services; set once the container is built.
    /// </summary>
    public static class ServiceLocator
    {
        private static ILifetimeScope lifetimeScope;

        /// <summary>
        /// The container to resolve from (set by the presentation module when the container is built).
        /// </summary>
        public static void SetLifetimeScope(ILifetimeScope scope)
        {
            lifetimeScope = scope;
        }

        public static T Resolve<T>()
        {
            if (lifetimeScope == null)
            {
                throw new InvalidOperationException("The program's container has not been built yet.");
            }

            return lifetimeScope.Resolve<T>();
        }
    }
}
