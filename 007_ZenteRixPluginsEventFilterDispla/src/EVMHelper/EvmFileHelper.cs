/*
 * Loads a binary event-mask file into an EvmVersion2Dto. ImportEvmFile first checks for an ASCII
 * marker at the start of the file. Without the marker, the stream is rewound and the whole file is
 * read as a bare id-to-event-list table. With the marker, a UInt32 version follows, then a list of
 * application ids, then the same table. The check must run before the BinaryReader is created so
 * that the reader starts at the right offset, and the interfaces are layered so that each version
 * adds one property.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZenteRix.Plugins.EventFilterDisplay.EVMHelper
{

    internal static class EvmFileHelper
    {
        private const uint EcuEventSetVersion1 = 1;
        private const uint EcuEventSetVersion2 = 2;

        private const string VersionedString = "CTEcuEventSet_Versioned";

        public static EvmVersion2Dto ImportEvmFile(string filename)
        {
            using (var evmFileStream = File.OpenRead(filename))
            {
                // Leaves the stream just past the marker and its terminator byte, or at the file
                // start when there is no marker.
                var evmFileArchived = IsVersionArchived(evmFileStream);

                using (var br = new BinaryReader(evmFileStream))
                {
                    // Stays null for files without the marker, so the DTO then exposes null
                    // ApplicationIds rather than an empty list.
                    List<UInt16> appIds = null;
                    IReadOnlyDictionary<UInt16, IReadOnlyList<string>> maskedEvents;
                    bool unknownEventsMasked = false;

                    if (!evmFileArchived)
                    {
                        maskedEvents = br.ReadAtlas9IdMaps();
                    }
                    else
                    {
                        var version = br.ReadUInt32();
                        switch (version)
                        {
                            case EcuEventSetVersion1:
                                appIds = SerializeAllAppMaps(br);
                                maskedEvents = br.ReadAtlas9IdMaps();
                                break;
                            case EcuEventSetVersion2:
                                appIds = SerializeAllAppMaps(br);
                                maskedEvents = br.ReadAtlas9IdMaps();
                                // Versions 1 and 2 share one layout, and version 2 differs only in
                                // setting UnknownEventsMasked.
                                unknownEventsMasked = true;
                                break;
                            default:
                                throw new Exception("Unable to read " + filename + " - unrecognized version");
                        }
                    }

                    return new EvmVersion2Dto(maskedEvents, appIds, unknownEventsMasked);
                }
            }
        }

        private static bool IsVersionArchived(FileStream fs)
        {
            // The versioned string is followed by binary data that differs in the various previous versions

            var bytesToRead = VersionedString.Length + 1;   // +1 to account for null character
            var buffer = new byte[bytesToRead];
            // A file shorter than the buffer fills only part of it, and the zero bytes left in the
            // tail make the comparison fail.
            var bytesRead = fs.Read(buffer, 0, bytesToRead);
            var stringRead = System.Text.Encoding.ASCII.GetString(buffer, 0, VersionedString.Length);

            if (stringRead == VersionedString)
            {
                return true;
            }

            // Rewinds by the count actually read, so the table reader starts at byte 0.
            fs.Seek(-bytesRead, SeekOrigin.Current);
            fs.Flush();
            return false;
        }

        private static List<UInt16> SerializeAllAppMaps(BinaryReader br)
        {
            // An Int32 count followed by that many UInt16 ids, where a negative count yields an
            // empty list.
            var count = br.ReadInt32();

            var appIds = new List<UInt16>();
            for (var i = 0; i < count; i++)
            {
                var key = br.ReadUInt16();
                appIds.Add(key);
            }

            return appIds;
        }
    }

    internal interface IEvmVersion2Dto : IEvmVersion1Dto 
    {
        bool UnknownEventsMasked { get; }
    }
    internal interface IEvmVersion1Dto : IEvmVersionlessDto 
    {
        IReadOnlyList<UInt16> ApplicationIds { get; }
    }
    internal interface IEvmVersionlessDto
    {
        IReadOnlyDictionary<UInt16, IReadOnlyList<string>> ApplicationIdsToMaskedEventIds { get; }
    }

    internal class EvmVersion2Dto : IEvmVersion2Dto
    {
        /// <summary>
        /// Gives ApplicationIds an empty list instead of null.
        /// </summary>
        public EvmVersion2Dto(IReadOnlyDictionary<UInt16, IReadOnlyList<string>> appIdsToMaskedEventIds)
        {
            ApplicationIds = new List<UInt16>(0);
            ApplicationIdsToMaskedEventIds = appIdsToMaskedEventIds;
            UnknownEventsMasked = false;
        }

        public EvmVersion2Dto(IReadOnlyDictionary<UInt16, IReadOnlyList<string>> appIdsToMaskedEventIds, IReadOnlyList<UInt16> appIds )
        {
            ApplicationIds = appIds;
            ApplicationIdsToMaskedEventIds = appIdsToMaskedEventIds;
            UnknownEventsMasked = false;
        }
        
        public EvmVersion2Dto(IReadOnlyDictionary<UInt16, IReadOnlyList<string>> appIdsToMaskedEventIds, IReadOnlyList<UInt16> appIds, bool unknownEventsMasked)
        {
            ApplicationIds = appIds;
            ApplicationIdsToMaskedEventIds = appIdsToMaskedEventIds;
            UnknownEventsMasked = unknownEventsMasked;
        }

        public IReadOnlyList<UInt16> ApplicationIds { get; }

        public IReadOnlyDictionary<UInt16, IReadOnlyList<string>> ApplicationIdsToMaskedEventIds { get; }
        public bool UnknownEventsMasked { get; }
    }
}
