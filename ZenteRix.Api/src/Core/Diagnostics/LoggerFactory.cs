using System;
using Autofac;

namespace ZenteRix.Api.Core.Diagnostics
{
    /// <summary>
    /// Gives loggers to code that the container does not build (static helpers, behaviours). The
    /// host initialises it with its component resolver once the container is built.
    /// </summary>
    public static class LoggerFactory
    {
        private static IComponentResolver componentResolver;

        public static void Initialise(IComponentResolver resolver)
        {
            componentResolver = resolver ?? throw new ArgumentNullException(nameof(resolver));
        }

        public static ILogger CreateLogger(string className)
        {
            if (componentResolver == null)
            {
                throw new InvalidOperationException("LoggerFactory is used before it was initialised.");
            }

            return componentResolver.Resolve<ILogger>(new NamedParameter("className", className));
        }
    }
}
