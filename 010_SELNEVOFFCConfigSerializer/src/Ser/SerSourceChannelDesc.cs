/*
 * Wraps a configuration's source channel mappings for serialization. The logged channel list and
 * the row channel list are each copied in source order, and each descriptor gets a
 * SerSourceChannelDesc wrapper. Each wrapper can later receive a RecordRef through
 * ICommittedRecord. Enumeration walks logged channels first, then row channels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using SELNEVO.Configuration;
using SELNEVO.FFC.Protobuf;

using pb = Google.Protobuf.Collections;

namespace SELNEVO.FFC.ConfigSerializer.Ser
{
    internal sealed class SerSourceChannelMappings : IEnumerable<SerSourceChannelDesc>
    {
        public SerSourceChannelMappings(SourceChannelMappings sourceChannelMappings)
        {
            // Wrappers are added in the same order as the source lists, so positions line up with
            // the original descriptors.
            foreach (var desc in sourceChannelMappings.LoggedChannels)
            {
                var rc = new SerSourceChannelDesc(desc);
                this.LoggedChannelDescs.Add(rc);
            }
            foreach (var desc in sourceChannelMappings.RowChannels)
            {
                var rc = new SerSourceChannelDesc(desc);
                this.RowChannelDescs.Add(rc);
            }

            // Copied as given rather than derived from the logged descriptors' IDs.
            this.HighestLoggedChannelId = sourceChannelMappings.HighestLoggedChannelId;
        }


        public uint HighestLoggedChannelId { get; set; }

        public IList<SerSourceChannelDesc> LoggedChannelDescs { get; } = new List<SerSourceChannelDesc>();
        public IList<SerSourceChannelDesc> RowChannelDescs { get; } = new List<SerSourceChannelDesc>();

        /// <summary>
        /// Ignores HighestLoggedChannelId; only the two descriptor lists decide emptiness.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return
                    LoggedChannelDescs.Count == 0 &&
                    RowChannelDescs.Count == 0;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>
        /// Logged descriptors come first, then row descriptors, with no de-duplication between the
        /// two lists.
        /// </summary>
        public IEnumerator<SerSourceChannelDesc> GetEnumerator()
        {
            return
                LoggedChannelDescs
                .Concat(RowChannelDescs)
                .GetEnumerator();
        }
    }

    /// <summary>
    /// Serialization-time source channel description.
    /// 
    /// It would be nicer, in some cases, if all of the SerX things derived
    /// from the Xs, but the problem is that there really isn't an S-equivalent
    /// of an X... these are all composites.
    /// </summary>
    /// 
    internal sealed class SerSourceChannelDesc : ICommittedRecord
    {
        public SerSourceChannelDesc(SourceChannelDesc sourceChannelDesc)
        {
            this.SourceChannelDesc = sourceChannelDesc;
        }

        public uint SourceChannelId => SourceChannelDesc.SourceChannelId;

        public SourceChannelDesc SourceChannelDesc { get; }

        /// <summary>
        /// Unset after construction; it is assigned separately through the setter.
        /// </summary>
        public RecordRef RecordRef { get; set; }
    }
}
