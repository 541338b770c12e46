/*
 * Per-section readers for an imported session stream: basic information, configuration, entities,
 * RDA settings, channel time range, row and scalar data definitions, and filestream details. Each
 * reader takes the file Version along with the stream, so how a section is read can depend on the
 * format version.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIDETIX.SqlRace.Domain.Repositories.Filestream;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using SELNEVO.Core;
using SELNEVO.RDA;
using RdaSettings = PRIDETIX.SqlRace.Domain.Infrastructure.RdaSettings;

namespace PRIDETIX.SqlRace.Domain.Serialization
{
    internal interface ISessionImportExportSerializerUtilities
    {
        /// <summary>
        /// Needs the session key and connection context, which the other readers do not take.
        /// </summary>
        BasicSessionInformation DeserializeSessionInformation(Version version, Stream stream, SessionKey sessionKey, ConnectionContextBase connectionContext);
        IEnumerable<UnlockListConfigurationBlock> DeserializeSessionConfiguration(Version version, Stream stream);
        SessionEntityInfo DeserializeEntities(Version version, Stream stream);
        Dictionary<string, RdaSettings> DeserializeRda(Version version, Stream stream);
        SessionChannelDataTimeRange DeserializeSessionTimeRange(Version version, Stream stream);
        IEnumerable<RowStoreInformation> DeserializeRowDefinitions(Version version, Stream stream);
        IEnumerable<ScalarDataStoreInformation> DeserializeScalarDataDefinitions(Version version, Stream stream);
        IEnumerable<FilestreamDetails> DeserializFilestreamDetails(Version version, Stream stream, ISessionContext sessionContext);
    }
}
