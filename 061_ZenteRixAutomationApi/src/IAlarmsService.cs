/*
 * Duplex alarms contract at the Alarms address. The required session keeps one channel per client,
 * so the service can call IAlarmsCallbackService on it. Its queries mirror
 * IAlarmsAutomationServices, and every operation can fail with an AlarmsServiceFault detail. The
 * subscribe and unsubscribe operations take and return nothing, so any subscription state can only
 * be tied to the session itself.
 */
using System.ServiceModel;
using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IAlarmsCallbackService))]
    [AutomationService(AutomationServices.AlarmsServiceAddress)]
    public interface IAlarmsService : IAutomationService
    {
        [OperationContract]
        [FaultContract(typeof(AlarmsServiceFault))]
        Alarm GetAlarm(ObjectId id);

        [OperationContract]
        [FaultContract(typeof(AlarmsServiceFault))]
        Alarm[] GetAlarms();

        [OperationContract]
        [FaultContract(typeof(AlarmsServiceFault))]
        TriggeredAlarm[] GetTriggeredAlarms();

        [OperationContract]
        [FaultContract(typeof(AlarmsServiceFault))]
        void SubscribeAlarmsChanged();

        [OperationContract]
        [FaultContract(typeof(AlarmsServiceFault))]
        void UnsubscribeAlarmsChanged();
    }
}
