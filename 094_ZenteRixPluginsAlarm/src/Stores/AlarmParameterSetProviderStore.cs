/*
 * UniqueStore of IParameterSetProvider instances; null and duplicate adds are refused.
 */
#region

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.Alarm.Interfaces;

#endregion

namespace ZenteRix.Plugins.Alarm.Stores
{
	internal sealed class AlarmParameterSetProviderStore : UniqueStore<IParameterSetProvider>, IAlarmParameterSetProviderStore { }
}
