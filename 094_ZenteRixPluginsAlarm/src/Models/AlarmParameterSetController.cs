/*
 * Immutable holder that ties an alarm's AlarmInfo to a composite session container and a parameter
 * set controller. It stores the three references from its constructor unchanged and has no logic
 * of its own.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.Alarm.Models
{
    internal sealed class AlarmParameterSetController
    {
        public AlarmParameterSetController(AlarmInfo alarmInfo, CompositeSessionContainerIdentifier compositeSessionContainerIdentifier, IParameterSetController parameterSetController)
        {
            this.AlarmInfo = alarmInfo;
            this.CompositeSessionContainerIdentifier = compositeSessionContainerIdentifier;
            this.ParameterSetController = parameterSetController;
        }

        public AlarmInfo AlarmInfo { get; }

        public CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }

        public IParameterSetController ParameterSetController { get; }
    }
}
