using Autofac.Core;

namespace ZenteRix.Api
{
    /// <summary>
    /// Resolves services from the program's container for code that is not built by it.
    /// </summary>
    public interface IComponentResolver
    {
        T Resolve<T>();

        T Resolve<T>(params Parameter[] parameters);
    }
}
