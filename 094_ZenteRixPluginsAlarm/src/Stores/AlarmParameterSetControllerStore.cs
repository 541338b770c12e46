/*
 * UniqueStore of AlarmParameterSetController entries; null and duplicate adds return false.
 */
#region

using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Stores
{
	internal sealed class AlarmParameterSetControllerStore : UniqueStore<AlarmParameterSetController>, IAlarmParameterSetControllerStore { }
}
