/*
 * Gives value equality for events. Two events match when their timestamp, status text, definition
 * key, group name and editable flag are equal and their raw data values agree pair by pair within
 * DoubleComparer's tolerance. GetHashCode combines the same fields except raw data, so events
 * whose data differs only within the tolerance still share a hash.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Repositories.Events
{
    internal class EventComparer : IEqualityComparer<Event>
    {
        #region Fields

        private readonly DoubleComparer doubleComparer = new DoubleComparer();

        #endregion

        #region Public Methods and Operators

        public bool Equals(Event x, Event y)
        {
            if (x != null && y != null)
            {
                // SequenceEqual also requires equal lengths. For example, [1.0, 2.0] matches
                // [1.000001, 2.0], but [1.0] does not match [1.0, 2.0].
                return x.TimeStamp == y.TimeStamp &&
                       x.StatusText == y.StatusText && 
                       x.EventDefinitionKey == y.EventDefinitionKey &&
                       x.GroupName == y.GroupName &&
                       x.IsEditable == y.IsEditable &&
                       x.RawData.SequenceEqual(y.RawData, doubleComparer);
            }

            // If one or both of the items is null, then they're only
            // equal if they're both null (i.e. ReferenceEquals).
            return x == null && y == null;
        }

        public int GetHashCode(Event obj)
        {
            if (obj == null)
            {
                return 0;
            }

            var startTimeHash = obj.TimeStamp.GetHashCode();
            // A null or empty status text hashes to 0.
            var nameHash = string.IsNullOrEmpty(obj.StatusText) ? 0 : obj.StatusText.GetHashCode();
            var definitionKeyHash = obj.EventDefinitionKey.GetHashCode();
            var groupNameHash = string.IsNullOrEmpty(obj.GroupName) ? 0 : obj.GroupName.GetHashCode();
            var isEditableHash = obj.IsEditable.GetHashCode();


            // XOR of the field hashes. Equal events always have equal fields here, so they get
            // equal hashes.
            return startTimeHash ^
                   definitionKeyHash ^
                   nameHash ^
                   groupNameHash ^
                   isEditableHash;

        }

        #endregion
    }
}
