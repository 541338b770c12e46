// Stand-in for CoreWCF.ServiceBehaviorAttribute (CoreWCF.Primitives): a service's instancing and concurrency. With Single, the service builder serves every call from one instance.
using System;

namespace CoreWCF
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ServiceBehaviorAttribute : Attribute
    {
        public InstanceContextMode InstanceContextMode { get; set; } = InstanceContextMode.PerSession;

        public ConcurrencyMode ConcurrencyMode { get; set; } = ConcurrencyMode.Single;
    }
}
