/*
 * Hands out one tracer per Type and caches them in a process-wide concurrent dictionary. Setup
 * comes from a TracerSetupAttribute on the type when one is present, otherwise from the arguments,
 * and TracerManager.Instance creates the tracer itself.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using System;
    using System.Collections.Concurrent;
    using System.Reflection;

    public static class TracerExtensions
    {
        private static readonly ConcurrentDictionary<Type, ITracer> Tracers = new ConcurrentDictionary<Type, ITracer>();

        public static ITracer Tracer(this object instance, string categoryName = "", bool? isTracingEnabled = null)
        {
            // Keyed by the runtime type, so an instance of a subclass gets the subclass's tracer.
            return instance == null ? null : Tracer(instance.GetType(), categoryName, isTracingEnabled);
        }

        /// <summary>
        /// The category and enabled arguments count only on the first call for a type; later calls
        /// return the cached tracer whatever they pass. Two threads that miss the cache together
        /// may each create a tracer. TryAdd keeps the first, and the other caller gets its own
        /// uncached tracer.
        /// </summary>
        public static ITracer Tracer(this Type classType, string categoryName = "", bool? isTracingEnabled = null)
        {
            if (classType == null)
            {
                return null;
            }

            if (!Tracers.TryGetValue(classType, out var tracer))
            {
                var tracerConfig = classType.TracerSetup(categoryName, isTracingEnabled);

                tracer = TracerManager.Instance.CreateTracer(classType, tracerConfig.CategoryName, tracerConfig.IsTracingEnabled);

                Tracers.TryAdd(classType, tracer);
            }

            return tracer;
        }

        /// <summary>
        /// Example: with no attribute, ("Db", null) gives category "Db", enabled. With
        /// [TracerSetup("Io", false)], ("", null) gives "Io", disabled.
        /// </summary>
        public static TracerSetup TracerSetup(this Type classType, string categoryName = "", bool? isTracingEnabled = null)
        {
            var setupAttribute = classType?.GetCustomAttribute<TracerSetupAttribute>();

            return setupAttribute?.CreateSetup(categoryName, isTracingEnabled) ?? new TracerSetup(categoryName, isTracingEnabled ?? true);
        }
    }
}
