/*
 * Contract the alarms service uses to push each triggered alarm back to its client.
 */
using System.ServiceModel;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Api
{
    [ServiceContract]
    public interface IAlarmsCallbackService
    {
        [OperationContract]
        void OnAlarmTriggered(TriggeredAlarm alarm);
    }
}
