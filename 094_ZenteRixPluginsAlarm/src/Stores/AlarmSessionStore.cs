/*
 * UniqueStore of alarm sessions that can also find the first session whose last request has a
 * given sample request Guid, or null.
 */
#region

using System;
using System.Linq;
using ZenteRix.Plugins.Alarm.Interfaces;

#endregion

namespace ZenteRix.Plugins.Alarm.Stores
{
	internal sealed class AlarmSessionStore : UniqueStore<IAlarmSession>, IAlarmSessionStore
	{
		public IAlarmSession GetByLastRequestId(Guid id)
		{
			return Elements.FirstOrDefault(x => x.LastRequest?.SampleRequestGuid == id);
		}
	}
}
