using Autofac;
using Autofac.Core;

namespace ZenteRix.Api.Core.Autofac
{
    /// <summary>
    /// <see cref="IComponentResolver"/> over the lifetime scope that built it (the program's container).
    /// </summary>
    public sealed class ComponentResolver : IComponentResolver
    {
        private readonly ILifetimeScope lifetimeScope;

        public ComponentResolver(ILifetimeScope lifetimeScope)
        {
            this.lifetimeScope = lifetimeScope;
        }

        public T Resolve<T>()
        {
            return lifetimeScope.Resolve<T>();
        }

        public T Resolve<T>(params Parameter[] parameters)
        {
            return lifetimeScope.Resolve<T>(parameters);
        }
    }
}
