/*
 * Loads alarm groups and definitions from alarm files and writes them back on a timer. Load and
 * LoadPrimary read a file through the repository, tag every group and definition with a source
 * type, and send load requests on the signal bus. Save only sets a flag. The next timer tick
 * clears the flag and writes the primary alarms to the default file, the external alarms to the
 * user configuration, and the alarm settings into the current workbook. Repository reads and the
 * whole save sequence hold the same lock, so loads and saves made by this class do not overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Status;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.Alarm.Extensions;
using ZenteRix.Plugins.Alarm.Interfaces;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;
using ZenteRix.Plugins.Alarm.Signal;

namespace ZenteRix.Plugins.Alarm.Services
{
    internal sealed class AlarmPersistenceService : TimerUpdateableBase, IAlarmPersistenceService
    {
        private readonly IAlarmConfigurationService alarmConfigurationService;

        private readonly IAlarmDefinitionStore alarmDefinitionStore;

        private readonly IAlarmGroupStore alarmGroupStore;

        private readonly IAlarmRepository alarmRepository;

        private readonly IAlarmWorkbookConfigurationFactory alarmWorkbookConfigurationFactory;

        private readonly IAlarmsConfigurationService alarmsConfigurationService;

        private readonly ISignalBus signalBus;

        private readonly IWorkbookService workbookService;

        /// <summary>
        /// The name is joined to the configured alarm folder to form the default path that both
        /// LoadPrimary and SaveDetails use.
        /// </summary>
        private readonly string alarmFileName = "Alarms." + Resources.A10AlarmFileExtension;

        private readonly object persistenceLock = new object();

        /// <summary>
        /// Several Save calls between two ticks collapse into a single write.
        /// </summary>
        private bool needSaving;

        private string DefaultAlarmFilePath => Path.Combine(alarmConfigurationService.AlarmFolderLocation, alarmFileName);

        /// <summary>
        /// OnTimer checks needSaving at the one-second interval passed here.
        /// </summary>
        public AlarmPersistenceService(IComponentResolver componentResolver, ISignalBus signalBus, IAlarmConfigurationService alarmConfigurationService, IAlarmRepository alarmRepository, IAlarmGroupStore alarmGroupStore, IAlarmDefinitionStore alarmDefinitionStore, IWorkbookService workbookService, IAlarmWorkbookConfigurationFactory alarmWorkbookConfigurationFactory, IAlarmsConfigurationService alarmsConfigurationService)
            : base(componentResolver, TimeSpan.FromSeconds(1.0), default(TimeSpan), TimerExecutionContext.AlwaysExecute)
        {
            this.signalBus = signalBus;
            this.alarmConfigurationService = alarmConfigurationService;
            this.alarmGroupStore = alarmGroupStore;
            this.alarmDefinitionStore = alarmDefinitionStore;
            this.workbookService = workbookService;
            this.alarmWorkbookConfigurationFactory = alarmWorkbookConfigurationFactory;
            this.alarmRepository = alarmRepository;
            this.alarmsConfigurationService = alarmsConfigurationService;
        }

        public void Load(string alarmFilePath)
        {
            // The extension check is ordinal, so it is case-sensitive. A path with any other
            // ending only produces a failure status message, and nothing is loaded.
            if (!alarmFilePath.EndsWith("." + Resources.A10AlarmFileExtension, StringComparison.Ordinal))
            {
                signalBus.SendStatusMessage(string.Format(Resources.InvalidAlarmFileException, alarmFilePath), StatusMessageState.Failure);
            }
            else
            {
                LoadLibrary(alarmFilePath, AlarmSourceType.External);
            }
        }

        public void LoadPrimary()
        {
            LoadLibrary(DefaultAlarmFilePath, AlarmSourceType.Primary);
        }

        public void Save()
        {
            needSaving = true;
        }

        protected override void OnTimer()
        {
            // The flag is cleared before saving, so a Save call made while SaveDetails runs sets
            // it again and is picked up by a later tick.
            if (needSaving)
            {
                needSaving = false;
                SaveDetails();
            }
        }

        /// <summary>
        /// Groups and definitions are left as deferred queries, so they are filtered by source type
        /// only when enumerated during the save.
        /// </summary>
        private AlarmFileContent CreateAlarmFileContent(AlarmSourceType alarmSourceType)
        {
            return new AlarmFileContent
            {
                Groups = from x in alarmGroupStore.Elements
                         where x.AlarmSource == alarmSourceType
                         select x,
                Definitions = from x in alarmDefinitionStore.Elements
                              where x.AlarmSource == alarmSourceType
                              select x
            };
        }

        /// <summary>
        /// Unlike the file content, these DTO lists are built at once and capture the stores as
        /// they are at this call.
        /// </summary>
        private AlarmUserConfigContent CreateAlarmUserConfigContent(AlarmSourceType alarmSourceType)
        {
            return new AlarmUserConfigContent
            {
                Groups = (from element in alarmGroupStore.Elements
                          where element.AlarmSource == alarmSourceType
                          select element.ToDto()).ToList(),
                Alarms = (from element in alarmDefinitionStore.Elements
                          where element.AlarmSource == alarmSourceType
                          select element.ToDto()).ToList()
            };
        }

        /// <summary>
        /// A null result from the repository returns silently, while a file with no groups and no
        /// definitions gives a failure status. Null collections count as empty. Each item's
        /// AlarmSource is overwritten before sending, so items are tagged with the source they were
        /// loaded as. Groups are sent before definitions.
        /// </summary>
        private void LoadLibrary(string alarmfilePath, AlarmSourceType sourceType)
        {
            AlarmFileContent alarmFileContent;
            lock (persistenceLock)
            {
                alarmFileContent = alarmRepository.Load(alarmfilePath);
            }

            if (alarmFileContent == null)
            {
                return;
            }

            List<AlarmDefinition> list = alarmFileContent.Definitions?.ToList() ?? new List<AlarmDefinition>();
            List<AlarmGroup> list2 = alarmFileContent.Groups?.ToList() ?? new List<AlarmGroup>();
            if (list.Count == 0 && list2.Count == 0)
            {
                signalBus.SendStatusMessage(string.Format(Resources.AlarmLoadExceptionFileFoundNoData, alarmfilePath), StatusMessageState.Failure);
                return;
            }

            if (list2.Count > 0)
            {
                list2.ForEach(delegate (AlarmGroup x)
                {
                    x.AlarmSource = sourceType;
                });
                signalBus.Send(new AlarmGroupLoadRequest(sourceType, list2));
            }

            if (list.Count > 0)
            {
                list.ForEach(delegate (AlarmDefinition x)
                {
                    x.AlarmSource = sourceType;
                });
                signalBus.Send(new AlarmDefinitionLoadRequest(sourceType, list));
            }
        }

        /// <summary>
        /// Primary alarms go to the alarm file and external ones to the configuration service.
        /// Holding the lock across all three steps keeps a load from running in the middle of a
        /// save.
        /// </summary>
        private void SaveDetails()
        {
            lock (persistenceLock)
            {
                alarmRepository.Save(DefaultAlarmFilePath, CreateAlarmFileContent(AlarmSourceType.Primary));
                alarmsConfigurationService.Save(AlarmSourceType.External, CreateAlarmUserConfigContent(AlarmSourceType.External));
                SaveToWorkBook();
            }
        }

        private void SaveToWorkBook()
        {
            Workbook currentWorkbook = workbookService.CurrentWorkbook;
            // With no current workbook, only the workbook step is skipped; the two saves above
            // still stand.
            if (workbookService.CurrentWorkbook == null)
            {
                return;
            }

            AlarmWorkbookConfiguration storedConfiguration = alarmWorkbookConfigurationFactory.ReadAlarmWorkbookConfiguration(currentWorkbook);
            AlarmWorkbookConfiguration currentConfiguration = alarmWorkbookConfigurationFactory.CreateAlarmWorkbookConfiguration();
            // The section is replaced and the workbook marked dirty only when the stored
            // configuration differs from the current one, so an unchanged configuration does not
            // mark it dirty.
            if (!object.Equals(storedConfiguration, currentConfiguration))
            {
                WorkbookSection workbookSection = alarmWorkbookConfigurationFactory.CreateWorkbookSection(currentConfiguration);
                // A workbook with no sections gets a new dictionary. The section is stored under
                // its own name and replaces any earlier entry.
                currentWorkbook.Sections = currentWorkbook.Sections ?? new ZenteRix.Api.Data.Serialization.SerializableDictionary<string, WorkbookSection>();
                currentWorkbook.Sections[workbookSection.Name] = workbookSection;
                workbookService.SetWorkbookDirty();
            }
        }
    }
}
