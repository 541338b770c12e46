/*
 * Declares an indexable, list-like collection of SessionKey values with ItemAdded and ItemRemoved
 * events. AddAssociateSession supplies a name, group and version number with the key.
 */
using System;
using System.Collections.Generic;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain.Collections
{
    public interface IAssociateCollection : ICollection<SessionKey>
    {
        event EventHandler<ItemEventArgs> ItemAdded;
        event EventHandler<ItemEventArgs> ItemRemoved;

        SessionKey this[int index] { get; set; }

        void AddAssociateSession(SessionKey newItem, string associateName, string associateGroup, int versionNumber);
        
        IList<SessionKey> AsNewList();

        /// <summary>
        /// Returns the version as a string, although AddAssociateSession takes it as an int.
        /// </summary>
        string GetAssociatedSessionVersion(SessionKey sessionKey);
        
        int IndexOf(SessionKey item);

        void Insert(int index, SessionKey item);

        void RemoveAt(int index);
    }   
}
