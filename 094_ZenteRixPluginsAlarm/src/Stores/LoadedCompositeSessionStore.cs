/*
 * Tracks loaded composite session keys as a set; the stored bool is always true and never read.
 */
#region

using System.Collections.Concurrent;
using System.Collections.Generic;
using ZenteRix.Plugins.Alarm.Interfaces;
using SELNEVO.Core;

#endregion

namespace ZenteRix.Plugins.Alarm.Stores
{
	internal class LoadedCompositeSessionStore : ILoadedCompositeSessionStore
	{
		private readonly IDictionary<CompositeSessionKey, bool> store;

		public LoadedCompositeSessionStore()
		{
			store = new ConcurrentDictionary<CompositeSessionKey, bool>();
		}

		/// <summary>
		/// Returns false when the key is already present, so only the first add of a key succeeds.
		/// </summary>
		public bool TryAdd(CompositeSessionKey key)
		{
			return store.TryAdd(key, true);
		}

		public bool TryRemove(CompositeSessionKey key)
		{
			return store.Remove(key);
		}
	}
}
