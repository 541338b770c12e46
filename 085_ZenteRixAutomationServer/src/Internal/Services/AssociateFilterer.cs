/*
 * Reduces a set of associate details to one session key per associated group, picking either the
 * highest version in each group or one exact version. Filter chooses the helper from the requested
 * value. Each helper groups by AssociatedGroup in a local dictionary, and that dictionary's values
 * become the result, so output order follows the dictionary, not the input.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Automation.Api.Faults;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Automation.Server.Internal.Services
{
    internal class AssociateFilterer : IAssociateFilterer
    {
        /// <summary>
        /// A filter of 0 takes the newest entry in each group. A positive filter requires that
        /// exact version in every group. A negative filter throws ArgumentOutOfRangeException.
        /// </summary>
        public IEnumerable<SessionKey> Filter(IEnumerable<IExtendedAssociateDetail> extendedAssociates, long filter)
        {
            switch (filter)
            {
                case 0: return Max(extendedAssociates);
                case > 0: return Version(extendedAssociates, filter);
                default: throw new ArgumentOutOfRangeException(nameof(filter), filter, null);
            }
        }

        private static IEnumerable<SessionKey> Max(IEnumerable<IExtendedAssociateDetail> extendedAssociates)
        {
            Dictionary<string, (int version, SessionKey sessionKey)> sourceAssociates = new Dictionary<string, (int version, SessionKey sessionKey)>();
            foreach (IExtendedAssociateDetail extendedAssociate in extendedAssociates)
            {
                // The comparison is strict, so when two entries in a group share the top version
                // the first one seen is kept; empty input gives an empty sequence.
                if (!sourceAssociates.ContainsKey(extendedAssociate.AssociatedGroup) || sourceAssociates[extendedAssociate.AssociatedGroup].version < extendedAssociate.Version)
                {
                    sourceAssociates[extendedAssociate.AssociatedGroup] = (extendedAssociate.Version, extendedAssociate.SessionKey);
                }
            }

            return sourceAssociates.Values.Select((x) => x.sessionKey);
        }

        private static IEnumerable<SessionKey> Version(IEnumerable<IExtendedAssociateDetail> extendedAssociates, long version)
        {
            Dictionary<string, (long version, SessionKey sessionKey)> sourceAssociates = new Dictionary<string, (long version, SessionKey sessionKey)>();

            // Counts groups that have no entry at the requested version: it rises when a group's
            // first entry misses and falls once when a later entry matches, so after the loop it
            // equals the number of unmatched groups.
            int missingCount = 0;
            foreach (IExtendedAssociateDetail extendedAssociate in extendedAssociates)
            {
                if (!sourceAssociates.ContainsKey(extendedAssociate.AssociatedGroup))
                {
                    if (extendedAssociate.Version == version)
                    {
                        sourceAssociates[extendedAssociate.AssociatedGroup] = (extendedAssociate.Version, extendedAssociate.SessionKey);
                    }
                    else
                    {
                        ++missingCount;
                        // The -1 marks the group as unmatched while still holding a key. For
                        // version 3 with entries A:2 then A:3, the count goes to 1 and back to 0,
                        // and A ends with its version-3 key.
                        sourceAssociates[extendedAssociate.AssociatedGroup] = (-1, extendedAssociate.SessionKey);
                    }
                }
                else
                {
                    if (sourceAssociates[extendedAssociate.AssociatedGroup].version != version && extendedAssociate.Version == version)
                    {
                        --missingCount;
                        sourceAssociates[extendedAssociate.AssociatedGroup] = (extendedAssociate.Version, extendedAssociate.SessionKey);
                    }
                }
            }

            // Any group without the requested version makes the call fail, for example group B
            // holding only version 5 when 3 is asked. It raises a VersionMissMatch receiver fault
            // instead of returning partial keys.
            if (missingCount > 0)
            {
                throw FaultFactory.CreateReceiverFault<SessionServiceFault>("VersionMissMatch", nameof(Version));
            }

            return sourceAssociates.Values.Select((x) => x.sessionKey);
        }
    }
}
