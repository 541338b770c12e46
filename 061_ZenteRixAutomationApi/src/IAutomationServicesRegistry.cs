/*
 * Type-keyed store of IAutomationServices with Try-pattern registration and lookup that return
 * success flags.
 */
using System;

namespace ZenteRix.Automation.Api
{
    public interface IAutomationServicesRegistry
    {
        bool TryRegister(Type type, IAutomationServices service);

        bool TryGet(Type serviceType, out IAutomationServices automationService);
    }
}
