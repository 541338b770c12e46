/*
 * Holds each AlarmInfo twice: in a list, guarded by a lock, for snapshots and duplicate checks,
 * and in a concurrent dictionary keyed by the definition's Guid for lookups without the lock. Add
 * and AddFromFile differ only in which event they raise. While an entry is stored, its BuildStatus
 * property changes are raised again as BuildStatusChanged.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Stores
{
	internal sealed class AlarmInfoStore : IAlarmInfoStore
	{
		private readonly IDictionary<Guid, AlarmInfo> alarmInfoDictionary ;
		private readonly IList<AlarmInfo> alarmInfos;
		private readonly object alarmInfoLock = new object();

		public AlarmInfoStore()
		{
			alarmInfos = new List<AlarmInfo>();
			alarmInfoDictionary = new ConcurrentDictionary<Guid, AlarmInfo>();
		}

		public event EventHandler<AlarmInfo> BuildStatusChanged;

		public event EventHandler<AlarmInfo> ElementAdded;

		public event EventHandler<AlarmInfo> ElementLoaded;

		public event EventHandler<AlarmInfo> ElementRemoved;

		/// <summary>
		/// Returns a copy made under the lock, so callers can enumerate it while others add or
		/// remove.
		/// </summary>
		public IReadOnlyList<AlarmInfo> Elements
		{
			get
			{
				lock (alarmInfoLock)
				{
					var alarmInfoCopy = new AlarmInfo[alarmInfos.Count];
					alarmInfos.CopyTo(alarmInfoCopy, 0);

					return alarmInfoCopy;
				}
			}
		}

		public bool TryGetById(Guid id, out AlarmInfo alarmInfo)
		{
			return alarmInfoDictionary.TryGetValue(id, out alarmInfo);
		}

		/// <summary>
		/// Reads only the dictionary; between Remove's list update and its dictionary update, a
		/// lookup can still find an entry that Elements no longer lists.
		/// </summary>
		public bool TryGetByAlarmDefinition(AlarmDefinition alarmDefinition, out AlarmInfo alarmInfo)
		{
			return alarmInfoDictionary.TryGetValue(alarmDefinition.Guid, out alarmInfo);
		}

		public bool Add(AlarmInfo alarmInfo)
		{
			return Add(alarmInfo, ElementAdded);
		}

		public bool AddFromFile(AlarmInfo alarmInfo)
		{
			return Add(alarmInfo, ElementLoaded);
		}

		public bool Remove(AlarmInfo alarmInfo)
		{
			if (alarmInfo == null)
			{
				return false;
			}

			lock (alarmInfoLock)
			{
				if (!alarmInfos.Contains(alarmInfo))
				{
					return false;
				}

				alarmInfos.Remove(alarmInfo);
			}

			// Unsubscribing and the dictionary removal run after the lock is released, and
			// ElementRemoved fires last.
			alarmInfo.PropertyChanged -= OnPropertyChanged;
			alarmInfoDictionary.Remove(alarmInfo.AlarmDefinition.Guid);
			ElementRemoved?.Invoke(this, alarmInfo);

			return true;
		}

		/// <summary>
		/// Null, or an entry already in the list, returns false without raising notifyAdd; the
		/// given event fires after the lock is released.
		/// </summary>
		public bool Add(AlarmInfo alarmInfo, EventHandler<AlarmInfo> notifyAdd)
		{
			if (alarmInfo == null)
			{
				return false;
			}

			lock (alarmInfoLock)
			{
				if (alarmInfos.Contains(alarmInfo))
				{
					return false;
				}

				// Dictionary.Add throws if a different AlarmInfo with the same definition Guid is
				// already stored, because the Contains check above only compares list entries. It
				// runs before the list insert, so a refused item leaves the store as it was.
				alarmInfoDictionary.Add(alarmInfo.AlarmDefinition.Guid, alarmInfo);
				alarmInfos.Add(alarmInfo);
				alarmInfo.PropertyChanged += OnPropertyChanged;
			}

			notifyAdd?.Invoke(this, alarmInfo);

			return true;
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only BuildStatus changes are forwarded; the cast holds because only stored AlarmInfo
			// entries are subscribed.
			if (e.PropertyName == nameof(AlarmInfo.BuildStatus))
			{
				BuildStatusChanged?.Invoke(this, (AlarmInfo) sender);
			}
		}
	}
}
