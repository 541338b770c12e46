/*
 * Declares an indexable collection of ExtendedAssociate items. It has ItemAdded and ItemRemoved
 * events, IndexOf, Insert and RemoveAt, and AsNewList returning an IList of them.
 */
using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    public interface IExtendedAssociateCollection : ICollection<ExtendedAssociate>
    {
        event EventHandler<ItemEventArgs> ItemAdded;
        event EventHandler<ItemEventArgs> ItemRemoved;

        ExtendedAssociate this[int index] { get; set; }

        IList<ExtendedAssociate> AsNewList();
        
        int IndexOf(ExtendedAssociate item);

        void Insert(int index, ExtendedAssociate item);

        void RemoveAt(int index);
    }   
}
