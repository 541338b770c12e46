/*
 * Rebuilds a session from a binary session file read from a stream. The file begins with a 16-bit
 * format version that must be 1, followed by blocks that each start with a 16-bit type, a 16-bit
 * version and a 32-bit length. The first block must be the XML session configuration, from which
 * the session is created and its configuration and entities loaded. Each later block is dispatched
 * by type to a processor that reads its content from the same stream, and unknown types are
 * skipped by seeking. The stream therefore has to support Length, Position and Seek.
 */
using System;
using System.IO;
using System.Xml.Linq;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Enumerators;
using PRIDETIX.SqlRace.Domain.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal class SessionImporter : ExportFileBase
    {
        private readonly SessionManager sessionManager;
        private readonly ConnectionContextBase connectionContext;
        private readonly Stream stream;
        /// <summary>
        /// Guid.Empty means the key stored in the file is used; any other value replaces that key
        /// for the created session.
        /// </summary>
        private Guid sessionKey;

        public SessionImporter(SessionManager sessionManager, ConnectionContextBase connectionContext, Stream stream)
        {
            this.sessionManager = sessionManager;
            this.connectionContext = connectionContext;
            this.stream = stream;
            this.sessionKey = Guid.Empty;
        }

        public SessionImporter(SessionManager sessionManager, ConnectionContextBase connectionContext, Guid key, Stream stream)
        {
            this.sessionManager = sessionManager;
            this.connectionContext = connectionContext;
            this.stream = stream;
            this.sessionKey = key;
        }

        public Session Import()
        {
            // File should start with the file version, which is one
            if (this.stream.ReadUInt16() != 1)
            {
                throw new ArgumentException("The stream does not contain a valid session file");
            }

            BlockMetaData metaData;
            ReadMetaData(out metaData);

            var session = ProcessSessionConfiguration(metaData);

            // Blocks are read until the stream has no two bytes left for the next block type.
            while (ReadMetaData(out metaData))
            {
                ProcessBlock(metaData, session);
            }

            return session;
        }

        private bool ReadMetaData(out BlockMetaData metaData)
        {
            var buffer = new byte[2];
            // A short read of the type field is taken as the end of the file. Once the type has
            // been read, the version and length are read as part of the same header.
            int bytesRead = this.stream.Read(buffer, 0, 2);
            if (bytesRead == 2)
            {
                var blockType = (BlockType)BitConverter.ToUInt16(buffer, 0);
                ushort version = this.stream.ReadUInt16();
                uint blockLength = this.stream.ReadUInt32();
                metaData = new BlockMetaData(blockType, version, blockLength);
                return true;
            }

            metaData = null;
            return false;
        }

        #region Process blocks

        private Session ProcessSessionConfiguration(BlockMetaData metaData)
        {
            if (metaData.BlockType != BlockType.SessionConfiguration)
            {
                throw new ArgumentException("Did not find session configuration block as expected");
            }
            ValidateBlockVersion(metaData.Version, 1);
            var xml = ReadSessionConfiguration(metaData.BlockLength);
            
            var repository = SerializerFactory.GetInstance<IXmlSerializer<BasicSessionInformation>>();
            var sessionInformation = repository.Deserialize(xml);

            // Example: with the first constructor, sessionKey is Guid.Empty and the file's key is
            // used. With the second constructor, the passed key wins.
            var actualKey = sessionKey == Guid.Empty ? sessionInformation.Key : sessionKey;
            // The session is created through the session manager before any later block is read,
            // so the block processors write into a session that already exists.
            var newSession = this.sessionManager.CreateSessionWithTeamId(this.connectionContext.ConnectionString,
                        (SessionKey)actualKey, sessionInformation.Identifier, sessionInformation.TimeOfRecording, sessionInformation.TeamId, sessionInformation.SessionType).Session;
            
            var version = new Version(sessionInformation.MinimumVersionToRead);
            // The serializer is chosen by the minimum reader version recorded in the file, and the
            // configuration is loaded before the entities.
            var xmlSerializer = SerializerFactory.GetInstance<ISessionXmlSerializer>(version);
            xmlSerializer.DeserializeConfiguration(newSession, xml, version);
            xmlSerializer.DeserializeEntities(newSession, xml, SessionEntities.All, version);
            
            return newSession;
        }

        private void ProcessBlock(BlockMetaData metaData, Session session)
        {
            switch (metaData.BlockType)
            {
                case BlockType.BinaryItemData:
                    ValidateBlockVersion(metaData.Version, 1);
                    BinaryItemFileBlock.ProcessBlock(this.stream, session);
                    break;
                case BlockType.FilestreamData:
                    ValidateBlockVersion(metaData.Version, 1);
                    FilestreamDataFileBlock.ProcessBlock(this.stream, session, GetChannelDataStreamRepository(session.SessionContext));
                    break;
                case BlockType.SessionTimestamps:
                    ValidateBlockVersion(metaData.Version, 1);
                    SessionTimestampsFileBlock.ProcessBlock(this.stream, session);
                    break;
                case BlockType.LoggedChannelData:
                    ValidateBlockVersion(metaData.Version, 1);
                    ChannelDataFileBlock.ProcessBlock(this.stream, session);
                    break;
                case BlockType.RowData:
                    ValidateBlockVersion(metaData.Version, 1);
                    RowDataFileBlock.ProcessBlock(this.stream, session);
                    break;
                case BlockType.RowDefinitions:
                    ValidateBlockVersion(metaData.Version, 1);
                    RowDefinitionFileBlock.ProcessBlock(this.stream, session);
                    break;
                case BlockType.SessionConfiguration:
                    // A second configuration block is rejected, because the session was already
                    // created from the first.
                    throw new ArgumentException("Only one configuration block is supported");
                default:
                    // Just another item block
                    this.stream.Seek(metaData.BlockLength, SeekOrigin.Current);
                    break;
            }
        }

        #endregion

        private static void ValidateBlockVersion(ushort versionFromFile, ushort versionFromCode)
        {
            // Block versions older than or equal to the code's version are accepted. For example,
            // a file version of 2 against code version 1 throws, while 1 against 1 passes.
            if (versionFromCode < versionFromFile)
            {
                throw new ArgumentException("The version of the fileblock in the serialised file cannot be " +
                                            "processed by the current version of the API");
            }
        }

        private XElement ReadSessionConfiguration(uint blockLength)
        {
            // Checking the declared length against the remaining bytes rejects a corrupt length
            // before a buffer of that size is allocated.
            if (blockLength > this.stream.Length - this.stream.Position)
            {
                throw new ArgumentException("The stream does not contain a valid session file");
            }

            var buffer = new byte[blockLength];
            // ReadExactly fills the whole buffer, so the configuration parser sees exactly
            // blockLength bytes.
            this.stream.ReadExactly(buffer, 0, buffer.Length);
            return SessionConfigurationFileBlock.ProcessBlock(buffer);
        }
    }
}
