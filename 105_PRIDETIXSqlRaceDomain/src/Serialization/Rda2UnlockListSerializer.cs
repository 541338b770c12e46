/*
 * Converts RDA unlock lists and their checksum pairs to and from a stream. RdaSettingsSerializerV1
 * holds the full format: a count-prefixed list of unlock lists, each made of a header, an owner id
 * and a count-prefixed list of parameters with their members. It also handles a separate
 * count-prefixed list of app and checksum pairs. Each overload pair, chosen by its parameter or
 * out type, must keep its read order identical to its write order, since the fields carry no names
 * on the stream.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Extensions;
using SELNEVO.RDA;
using SELNEVO.RDA.Serialization.PulDeserialization;
using SELNEVO.Utilities;
using SELNEVO.Utilities.Interfaces;
using PRIDETIX.SqlRace.Messaging.Interface;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RdaSettings = PRIDETIX.SqlRace.Domain.Infrastructure.RdaSettings;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    class Rda2UnlockListSerializerV0 : IStreamSerializer2<KeyValuePair<uint, string>>, ISelectableSerializer
    {
        public KeyValuePair<uint, string> Deserialize(System.IO.Stream stream)
        {
            var app = stream.ReadUInt32();
            var checksum = stream.ReadString();

            return new KeyValuePair<uint, string>();
        }

        public void Serialize(KeyValuePair<uint, string> unlockList, System.IO.Stream stream)
        {
        }

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.Rda2UnlockLists, MessageVersion.Version0);
            }
        }
    }

    class RdaSettingsSerializerV0 : IStreamSerializer2<RdaSettings>, ISelectableSerializer
    {
        public RdaSettings Deserialize(Stream stream)
        {
            var settingsXml = stream.ReadString();
            var settingsFormat = stream.ReadString();

            return null;
        }
        
        public void Serialize(RdaSettings item, Stream stream)
        {
        }

        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.RdaSettings, MessageVersion.Version1);
            }
        }
    }

    /// <summary>
    /// Exposes two formats through overloads that differ only in the list type of the out or input
    /// parameter. Both run under the RdaSettings entity and Version1.
    /// </summary>
    class RdaSettingsSerializerV1 : IStreamSerializer3, ISelectableSerializer
    {
        public SerializerSelector selector
        {
            get
            {
                return new SerializerSelector(MessageEntityType.RdaSettings, MessageVersion.Version1);
            }
        }

        public void Deserialize(Stream stream, out IList<IParameterUnlockList> unlockLists)
        {
            // The count presizes the list, so a negative count makes the List constructor throw
            // ArgumentOutOfRangeException.
            var unlockListCount = stream.ReadInt32();
            unlockLists = new List<IParameterUnlockList>(unlockListCount);
            for (int i = 0; i < unlockListCount; i++)
            {
                IParameterUnlockList unlockList = new ParameterUnlockList();
                // Object initializer assignments run in the order written, so App, CheckSum,
                // CreatedBy, CreatedOn and FileName are read in that sequence. Reordering these
                // lines changes the expected layout.
                unlockList.Header = new UnlockListHeader
                {
                    App = stream.ReadUInt32(),
                    CheckSum = stream.ReadString(),
                    CreatedBy = stream.ReadString(),
                    CreatedOn = stream.ReadDateTime(),
                    FileName = stream.ReadString()
                };
                unlockList.Owner = new UnlockListOwner
                {
                    OwnerId = stream.ReadUInt32()
                };
                int parametersCount = stream.ReadInt32();
                // A zero count, which Serialize writes for a list whose Parameters is null, gives
                // an empty list, so null comes back as empty. A negative count is treated the same
                // way.
                if (parametersCount <= 0)
                {
                    unlockList.Parameters = new List<IUnlockedParameter>();
                    unlockLists.Add(unlockList);
                    continue;
                }
                List<IUnlockedParameter> unlockedParameters = new List<IUnlockedParameter>();
                for (int j = 0; j < parametersCount; j++)
                {
                    string parameterName = stream.ReadString();
                    string parameterType = stream.ReadString();
                    // Each parameter is stored as its name, its type, a member count, and then
                    // that many name and id pairs. A negative member count throws from the List
                    // constructor.
                    int memberCount = stream.ReadInt32();
                    List<IMember> memberList = new List<IMember>(memberCount);
                    for (int k = 0; k < memberCount; k++)
                    {
                        string name = stream.ReadString();
                        uint id = stream.ReadUInt32();
                        memberList.Add(new Member(name, id));
                    }
                    unlockedParameters.Add(new UnlockedParameter()
                    {
                        ParameterName = parameterName,
                        ParameterType = parameterType,
                        UnlockedTo = memberList
                    });
                }
                unlockList.Parameters = unlockedParameters;
                unlockLists.Add(unlockList);
            }
        }

        /// <summary>
        /// Unlike the unlock list reader, this list is not presized, so a zero or negative count
        /// yields an empty list. Arguments are evaluated left to right, so the uint is read before
        /// the string, matching the write order.
        /// </summary>
        public void Deserialize(Stream stream, out IList<KeyValuePair<uint, string>> checksums)
        {
            var count = stream.ReadInt32();
            checksums = new List<KeyValuePair<uint, string>>();
            for (int i = 0; i < count; i++)
            {
                checksums.Add(new KeyValuePair<uint, string>(stream.ReadUInt32(), stream.ReadString()));
            }
        }

        public void Serialize(IList<IParameterUnlockList> unlockLists, Stream stream)
        {
            // Mirrors the reader field for field: the count, then for each list the header fields,
            // the owner id and the parameter block.
            stream.WriteInt32(unlockLists.Count);
            foreach (var unlockList in unlockLists)
            {
                stream.WriteUInt32(unlockList.Header.App);
                stream.WriteString(unlockList.Header.CheckSum);
                stream.WriteString(unlockList.Header.CreatedBy);
                stream.WriteDateTime(unlockList.Header.CreatedOn);
                stream.WriteString(unlockList.Header.FileName);
                stream.WriteUInt32(unlockList.Owner.OwnerId);

                if (unlockList.Parameters != null)
                {
                    // Count() enumerates Parameters once for the count, and the loop enumerates it
                    // again, so the sequence must yield the same items both times.
                    stream.WriteInt32(unlockList.Parameters.Count());
                    foreach (var param in unlockList.Parameters)
                    {
                        stream.WriteString(param.ParameterName);
                        stream.WriteString(param.ParameterType);
                        stream.WriteInt32(param.UnlockedTo.Count());
                        foreach (var member in param.UnlockedTo)
                        {
                            stream.WriteString(member.Name);
                            stream.WriteUInt32(member.Id);
                        }
                    }
                }
                else
                {
                    stream.WriteInt32(0);
                }
            }
        }

        /// <summary>
        /// Writes the checksum count, then each key before its value, which is the order the
        /// checksum reader expects.
        /// </summary>
        public void Serialize(IList<KeyValuePair<uint, string>> checksums, Stream stream)
        {
            stream.WriteInt32(checksums.Count);
            foreach (var checksum in checksums)
            {
                stream.WriteUInt32(checksum.Key);
                stream.WriteString(checksum.Value);
            }
        }
    }
}
