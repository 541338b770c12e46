/*
 * Reads and writes the alarm file. Load turns a serialized DtoAlarmFileFormat into
 * AlarmFileContent, and Save turns AlarmFileContent back into DTOs and writes them, first keeping
 * one backup copy of the existing file. Handled failures are reported to the user as status
 * messages on the signal bus rather than thrown, so callers see a null result from Load or no
 * result at all from Save. The only state kept between calls is the set of backup paths this
 * instance has already written.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Exceptions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.Alarm.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Models.Dtos;
using ZenteRix.Plugins.Alarm.Properties;
using ZenteRix.Platform.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZenteRix.Plugins.Alarm.Repositories
{
    internal sealed class AlarmRepository : IAlarmRepository
    {
        private const string BackupExtension = ".bak";
        /// <summary>
        /// Backup paths already copied by this instance. The set lives only in memory, so a new
        /// instance copies the file again on its first save.
        /// </summary>
        private readonly HashSet<string> backupCatalog = new HashSet<string>();
        private readonly IFileSerializer fileSerializer;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;

        public AlarmRepository(ISignalBus signalBus,
            IFileSerializer fileSerializer,
            IFileSystemProvider fileSystemProvider,
            ILogger logger)
        {
            this.signalBus = signalBus;
            this.fileSerializer = fileSerializer;
            this.fileSystemProvider = fileSystemProvider;
            this.logger = logger;
        }

        public AlarmFileContent Load(string location)
        {
            DtoAlarmFileFormat dtoFile = null;
            // A missing file is reported as Error, while the handled deserialization failures
            // below are Critical; in every handled case Load returns null. Other exceptions from
            // the serializer are not caught here.
            if (!fileSystemProvider.FileExists(location))
            {
                signalBus.SendStatusMessage(string.Format(Resources.AlarmLoadExceptionFileNotFound, location), StatusMessageState.Error);
                return null;
            }

            try
            {
                dtoFile = fileSerializer.Deserialize<DtoAlarmFileFormat>(location);
            }
            catch (DirectoryNotFoundException)
            {
                var directory = fileSystemProvider.GetDirectoryName(location);
                signalBus.SendStatusMessage(string.Format(Resources.AlarmLoadExceptionDirectoryNotFound, directory), StatusMessageState.Critical);
                return null;
            }
            catch (AtlasWorkbookDeserialisationException exception)
            {
                // Reports the inner exception's message when there is one, else the exception's
                // own message.
                signalBus.SendStatusMessage(exception.InnerException?.Message ?? exception.Message, StatusMessageState.Critical);
                return null;
            }

            // Select is deferred, so each DTO is converted to a model only when the caller
            // enumerates Groups or Definitions, and again on every later enumeration.
            return new AlarmFileContent
            {
                Groups = dtoFile.Groups.Select(x => x.ConvertToModel()),
                Definitions = dtoFile.Alarms.Select(DtoAlarmDefinition.ConvertToModel)
            };
        }

        public void Save(string filePath, AlarmFileContent alarmFileContent)
        {
            try
            {
                // Ensure directory exists
                var directoryPath = fileSystemProvider.GetDirectoryName(filePath);
                fileSystemProvider.CreateFolder(directoryPath);

                // ToList converts both lists here, inside the try block, so conversion errors are
                // logged and reported like write failures.
                var dtoFile = new DtoAlarmFileFormat
                {
                    Groups = alarmFileContent.Groups.Select(x => new DtoAlarmGroup(x)).ToList(),
                    Alarms = alarmFileContent.Definitions.Select(y => new DtoAlarmDefinition(y)).ToList()
                };

                // Make backup copy of existing alarms persisted file, if not already created.
                var backupFile = filePath + BackupExtension;
                // The copy is made at most once per path per instance, so the .bak keeps the
                // content from before the first save, not the previous one. For example, three
                // saves to the same path copy it only once. The path is recorded only after
                // CopyFile succeeds, so a failed copy is tried again on the next save.
                if (fileSystemProvider.FileExists(filePath) && !backupCatalog.Contains(backupFile))
                {
                    fileSystemProvider.CopyFile(filePath, backupFile);
                    backupCatalog.Add(backupFile);
                }

                fileSerializer.Serialize(filePath, dtoFile, false);
            }
            catch (Exception exception)
            {
                // Failures are logged and shown as a Critical status but not rethrown, so the
                // caller cannot tell that the save failed.
                logger.Error("Exception persisting alarms: " + filePath, exception);
                signalBus.SendStatusMessage("An error occured saving alarms to: " + filePath + ".", StatusMessageState.Critical);
            }
        }
    }
}
