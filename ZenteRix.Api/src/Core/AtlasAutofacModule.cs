using Autofac;

namespace ZenteRix.Api.Core
{
    /// <summary>
    /// The program's main container, for code that the container does not build with its dependencies; the bootstrapper
    /// sets it once the container is built.
    /// </summary>
    public sealed class AtlasAutofacModule
    {
        private AtlasAutofacModule(IContainer container)
        {
            Container = container;
        }

        public static AtlasAutofacModule MainModule { get; private set; }

        public IContainer Container { get; }

        public static void Initialise(IContainer container)
        {
            MainModule = new AtlasAutofacModule(container);
        }
    }
}
