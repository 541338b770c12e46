/*
 * Orders events for sorting by timestamp first, then by a fixed chain of other fields until one
 * differs. Events that share a timestamp therefore still get a definite order.
 */
using PRIDETIX.SqlRace.Domain;
using System.Runtime.Versioning;

namespace RENVINIX.SqlRace.SsnFileLoader
{
    [SupportedOSPlatform("windows")]
    internal sealed class EventComparer : IComparer<Event>
    {
        public int Compare(Event x, Event y)
        {
            // When x == y holds, as for two nulls, the result is 0; otherwise a null event sorts
            // before any non-null one.
            if (x == y) return 0;
            if (y == null) return 1;
            if (x == null) return -1;

            var compResult = x.TimeStamp.CompareTo(y.TimeStamp);

            if (compResult != 0) return compResult;

            compResult = x.UniqueEventKey.CompareTo(y.UniqueEventKey);

            if (compResult != 0) return compResult;

            // Ordinal comparison orders strings by character code, so the result does not depend
            // on culture settings.
            compResult = string.Compare(x.Key, y.Key, StringComparison.Ordinal);

            if (compResult != 0) return compResult;

            compResult = x.EventDefinitionKey.CompareTo(y.EventDefinitionKey);

            if (compResult != 0) return compResult;

            compResult = string.Compare(x.GroupName, y.GroupName, StringComparison.Ordinal);

            if (compResult != 0) return compResult;

            compResult = x.IsEditable.CompareTo(y.IsEditable);

            if (compResult != 0) return compResult;

            return string.Compare(x.StatusText, y.StatusText, StringComparison.Ordinal);
        }
    }
}
