// Stand-in for CoreWCF.Configuration.ServiceOptions (CoreWCF.Primitives): per-service options passed to AddService; the callers set none.
namespace CoreWCF.Configuration
{
    public class ServiceOptions
    {
        public bool DebugBehavior { get; set; }
    }
}
