/*
 * Duplex application contract that adds client connect, disconnect and message display to the web
 * operations it inherits. It requires a session so callbacks reach the connected client.
 */
using System.ServiceModel;
using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Faults;

namespace ZenteRix.Automation.Api
{
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IApplicationCallbackService))]
    [AutomationService(AutomationServices.ApplicationServiceAddress)]
    public interface IApplicationService : IApplicationServiceWeb, IAutomationService
    {
        [OperationContract]
        [FaultContract(typeof(ApplicationServiceFault))]
        void Connect(string clientName);

        [OperationContract]
        [FaultContract(typeof(ApplicationServiceFault))]
        void Disconnect();

        /// <summary>
        /// Declares no fault contract, so a failure reaches the client only as an untyped fault.
        /// </summary>
        [OperationContract]
        void ShowMessage(string message);
    }
}
