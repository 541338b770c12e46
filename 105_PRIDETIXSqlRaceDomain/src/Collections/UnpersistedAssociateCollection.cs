using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// Associated session keys kept in memory only, for summaries not bound to a store.
    /// </summary>
    internal class UnpersistedAssociateCollection : Collection<SessionKey>, IAssociateCollection
    {
        private readonly IDictionary<SessionKey, string> associatedSessionVersions = new Dictionary<SessionKey, string>();

        public event EventHandler<ItemEventArgs> ItemAdded;

        public event EventHandler<ItemEventArgs> ItemRemoved;

        public void AddAssociateSession(SessionKey newItem, string associateName, string associateGroup, int versionNumber)
        {
            // The key is added before its version is recorded, so a duplicate key throws and the
            // earlier version is kept.
            Add(newItem);
            // The version text is the group, a dot and the number padded to three digits: group
            // "A" with version 7 gives "A.007".
            associatedSessionVersions[newItem] = $"{associateGroup}.{versionNumber:D3}";
        }

        public IList<SessionKey> AsNewList()
        {
            return new List<SessionKey>(Items);
        }

        public string GetAssociatedSessionVersion(SessionKey sessionKey)
        {
            // A key with no recorded version, such as one added through Add, gives an empty
            // string.
            return associatedSessionVersions.TryGetValue(sessionKey, out var version) ? version : string.Empty;
        }

        protected override void InsertItem(int index, SessionKey item)
        {
            if (Contains(item))
            {
                throw new ArgumentException("Associates collection already contains session key", nameof(item));
            }

            base.InsertItem(index, item);
            // Both event arguments are the associated session key itself.
            ItemAdded?.Invoke(this, new ItemEventArgs(item, item));
        }

        protected override void RemoveItem(int index)
        {
            var removed = base[index];
            base.RemoveItem(index);
            // The recorded version leaves together with its key.
            associatedSessionVersions.Remove(removed);
            ItemRemoved?.Invoke(this, new ItemEventArgs(removed, removed));
        }
    }
}
