/*
 * Holds the keys of additional sessions either as a plain sequence or as a dictionary that maps
 * each key to a string. Each constructor fills one form and sets the other to null.
 */
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain;

internal class AdditionalSessionKeyContext
{
    internal AdditionalSessionKeyContext(IEnumerable<SessionKey> additionalSessionsKeys)
    {
        AdditionalSessionKeysEnumerable = additionalSessionsKeys;
        AdditionalSessionsDictionary = null;
    }

    internal AdditionalSessionKeyContext(IReadOnlyDictionary<SessionKey, string> additionalSessionsKeys)
    {
        AdditionalSessionKeysEnumerable = null;
        AdditionalSessionsDictionary = additionalSessionsKeys;
    }

    internal IEnumerable<SessionKey> AdditionalSessionKeysEnumerable;
    internal IReadOnlyDictionary<SessionKey, string> AdditionalSessionsDictionary;

    internal bool Any()
    {
        // Calling Any() on the sequence pulls its first element, so a deferred query runs again on
        // each call.
        if (AdditionalSessionKeysEnumerable != null && AdditionalSessionKeysEnumerable.Any())
        {
            return true;
        }

        return AdditionalSessionsDictionary != null && AdditionalSessionsDictionary.Any();
    }

    /// <summary>
    /// The dictionary form wins when both forms are non-empty. An empty or null form counts as
    /// absent, so a context built from an empty sequence reports None.
    /// </summary>
    internal AdditionalAssociateSessionType GetAssociatedSessionType()
    {
        if (AdditionalSessionsDictionary != null && AdditionalSessionsDictionary.Any())
        {
            return AdditionalAssociateSessionType.Dictionary;
        }

        if (AdditionalSessionKeysEnumerable != null && AdditionalSessionKeysEnumerable.Any())
        {
            return AdditionalAssociateSessionType.Enumerable;
        }

        return AdditionalAssociateSessionType.None;
    }
}
