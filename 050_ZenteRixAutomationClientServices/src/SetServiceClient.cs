/*
 * Exposes set operations to COM and .NET callers. Each method forwards the set ObjectId, and a new
 * name where one is needed, to AutomationService, which is inherited from the base class with
 * ISetService as the contract. Results come back unchanged.
 */
using ZenteRix.Automation.Api;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// Provides the actual implementation of the <see cref="SetServiceClient"/>.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISetServiceClient))]
    [ProgId("ATLAS10.SetServiceClient")]
    [Guid("7380DB67-0C35-46C8-9196-96142CB75D58")]
    public sealed class SetServiceClient : AutomationServiceClientNoCallbackBase<SetServiceClient, ISetService>, ISetServiceClient
    {
        /// <summary>
        /// Returns every composite session in the set, while GetPrimarySession returns a single
        /// one.
        /// </summary>
        public CompositeSession[] GetCompositeSessions(ObjectId setId)
        {
            return AutomationService.GetCompositeSessions(setId);
        }

        /// <summary>
        /// Uses the same set id as GetCompositeSessions but returns a single CompositeSession.
        /// </summary>
        public CompositeSession GetPrimarySession(ObjectId setId)
        {
            return AutomationService.GetPrimarySession(setId);
        }

        public Set GetSet(ObjectId setId)
        {
            return AutomationService.GetSet(setId);
        }

        /// <summary>
        /// Only forwards the removal; this client holds no copy of the set to update afterwards.
        /// </summary>
        public void RemoveSet(ObjectId setId)
        {
            AutomationService.RemoveSet(setId);
        }

        public void RenameSet(ObjectId setId, string name)
        {
            AutomationService.RenameSet(setId, name);
        }
    }
}
