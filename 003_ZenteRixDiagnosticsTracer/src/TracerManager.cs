/*
 * Exposes one shared ITracerManager, created once by the static constructor from the type of this
 * class.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using Internal;

    public static class TracerManager
    {
        static TracerManager()
        {
            Instance = new TracerManagerInternal(typeof(TracerManager));
        }

        public static ITracerManager Instance { get; }
    }
}
