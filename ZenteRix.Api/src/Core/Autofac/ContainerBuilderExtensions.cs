using Autofac;
using Autofac.Builder;

namespace ZenteRix.Api.Core.Autofac
{
    /// <summary>
    /// Short forms of the registrations that the program and its plug-ins make.
    /// </summary>
    public static class ContainerBuilderExtensions
    {
        /// <summary>
        /// Registers <typeparamref name="TImplementation"/> as <typeparamref name="TService"/>, one new instance per resolve.
        /// </summary>
        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterType<TImplementation, TService>(
            this ContainerBuilder builder)
            where TImplementation : notnull, TService
            where TService : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService>();
        }

        /// <summary>
        /// Registers <typeparamref name="TImplementation"/> as itself, one instance for the container.
        /// </summary>
        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterSingleInstance<TImplementation>(
            this ContainerBuilder builder)
            where TImplementation : notnull
        {
            return builder.RegisterType<TImplementation>().AsSelf().SingleInstance();
        }

        /// <summary>
        /// Registers <typeparamref name="TImplementation"/> as <typeparamref name="TService"/>, one instance for the container.
        /// </summary>
        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterSingleInstance<TImplementation, TService>(
            this ContainerBuilder builder)
            where TImplementation : notnull, TService
            where TService : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService>().SingleInstance();
        }

        /// <summary>
        /// Registers <typeparamref name="TImplementation"/> as <typeparamref name="TService"/>, one instance per lifetime scope
        /// (rather than one shared by the container).
        /// </summary>
        public static IRegistrationBuilder<TImplementation, ConcreteReflectionActivatorData, SingleRegistrationStyle> RegisterMonitorInstance<TImplementation, TService>(
            this ContainerBuilder builder)
            where TImplementation : notnull, TService
            where TService : notnull
        {
            return builder.RegisterType<TImplementation>().As<TService>().InstancePerLifetimeScope();
        }
    }
}
