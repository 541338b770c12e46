using System;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Collections
{
	/// <summary>
	/// Carries the session key with the added item, which is typed as object so any entity can be
	/// passed.
	/// </summary>
	public class ItemEventArgs : EventArgs
	{
		public ItemEventArgs(SessionKey sessionKey, Object item)
		{
			this.SessionKey = sessionKey;
			this.Item = item;
		}

		/// <summary>
		/// Gets the key identifying the session this item is for.
		/// </summary>
		public SessionKey SessionKey { get; private set; }

		/// <summary>
		/// Gets the item.
		/// </summary>
		public Object Item { get; private set; }
	}
}
