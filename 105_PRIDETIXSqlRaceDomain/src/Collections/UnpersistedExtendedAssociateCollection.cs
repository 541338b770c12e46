using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    /// <summary>
    /// Associated sessions with their names, groups and versions, kept in memory only.
    /// </summary>
    internal class UnpersistedExtendedAssociateCollection : Collection<ExtendedAssociate>, IExtendedAssociateCollection
    {
        public event EventHandler<ItemEventArgs> ItemAdded;

        public event EventHandler<ItemEventArgs> ItemRemoved;

        public IList<ExtendedAssociate> AsNewList()
        {
            return new List<ExtendedAssociate>(Items);
        }

        protected override void InsertItem(int index, ExtendedAssociate item)
        {
            // Only null is rejected here. Duplicate session keys are accepted.
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            base.InsertItem(index, item);
            // Events carry the associated session key as the key argument.
            ItemAdded?.Invoke(this, new ItemEventArgs(item.SessionKey, item));
        }

        protected override void RemoveItem(int index)
        {
            var removed = base[index];
            base.RemoveItem(index);
            ItemRemoved?.Invoke(this, new ItemEventArgs(removed.SessionKey, removed));
        }
    }
}
