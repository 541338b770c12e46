/*
 * Describes one alarm trigger: the alarm definition, how its run was started, the composite
 * session and container, the trigger time and value, text data and an optional session epoch.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IAlarmTriggeredData
{
    DateTime? SessionEpoch { get; }
 
    AlarmDefinition AlarmDefinition { get; }

    AlarmRunMethod AlarmRunMethod { get; }

    CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier { get; }
    CompositeSessionIdentifier CompositeSessionIdentifier { get; }
    
    IEnumerable<string> Data { get; }

    long TimeNs { get; }
   
    double Value { get; }
}
