using System;
using System.Collections.Concurrent;
using ZenteRix.Automation.Api;

namespace ZenteRix.Client.Platform.Automation
{
    /// <summary>
    /// <see cref="IAutomationServicesRegistry"/>: the automation services the plug-ins register, one under each type
    /// (a type is registered once), which the automation server looks up by that exact type.
    /// </summary>
    public sealed class AutomationServicesRegistry : IAutomationServicesRegistry
    {
        private readonly ConcurrentDictionary<Type, IAutomationServices> services = new ConcurrentDictionary<Type, IAutomationServices>();

        public bool TryRegister(Type type, IAutomationServices service)
        {
            return services.TryAdd(type, service);
        }

        public bool TryGet(Type serviceType, out IAutomationServices automationService)
        {
            return services.TryGetValue(serviceType, out automationService);
        }
    }
}
