using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Recorders;
using ZenteRix.Api.Signals;
using ZenteRix.Platform.Interfaces;
using ZenteRix.Platform.Properties;

namespace ZenteRix.Client.Presentation.Workbooks
{
    /// <summary>
    /// <see cref="IWorkbookService"/>: holds the open workbook and its state, and writes and reads workbooks, pages and
    /// displays as files through the <see cref="IFileSerializer"/>. It saves on <see cref="SaveWorkbook"/> and
    /// <see cref="ExportPage"/>, marks the workbook dirty on <see cref="WorkbookDirty"/> and announces each state change
    /// with <see cref="WorkbookStateChanged"/>; a workbook loaded by <see cref="LoadAsync"/> is announced with
    /// <see cref="WorkbookLoaded"/>. Before a file is overwritten, its former content is kept in the backup folder beside it.
    /// A recorder is kept with the workbook on <see cref="AddRecorderToWorkbook"/> and dropped on <see cref="RemoveRecorderFromWorkbook"/>.
    /// </summary>
    public sealed class WorkbookService : IWorkbookService
    {
        private const string BackupFolderName = "Backups";
        private const string SavePromptText = "Do you want to save the changes to the workbook {0}?";
        private const string SavePromptTitle = "Save Workbook";
        private const string LoadFailedText = "Failed to load workbook {0}: {1}";

        private readonly object sync = new object();
        private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
        private readonly IDialogProvider dialogProvider;
        private readonly IFileSerializer fileSerializer;
        private readonly ILogger logger;
        private readonly IParameterSetProviderCacheService parameterSetProviderCacheService;
        private readonly Lazy<IRecordersService> recordersService;
        private readonly ISchedulerProvider schedulerProvider;
        private readonly ISessionService sessionService;
        private readonly ISignalBus signalBus;
        private readonly Dictionary<int, bool> setsOnTimeline = new Dictionary<int, bool>();
        private Workbook currentWorkbook;
        private bool isLoading;

        public WorkbookService(ISignalBus signalBus, ISessionService sessionService, IFileSerializer fileSerializer,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider, IDialogProvider dialogProvider, ISchedulerProvider schedulerProvider,
            Lazy<IRecordersService> recordersService, IParameterSetProviderCacheService parameterSetProviderCacheService, ILogger logger)
        {
            this.signalBus = signalBus;
            this.sessionService = sessionService;
            this.fileSerializer = fileSerializer;
            this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
            this.dialogProvider = dialogProvider;
            this.schedulerProvider = schedulerProvider;
            this.recordersService = recordersService;
            this.parameterSetProviderCacheService = parameterSetProviderCacheService;
            this.logger = logger;

            signalBus.Subscribe<SaveWorkbook>(s => Save(s.Data.Workbook, s.Data.FilePath));
            signalBus.Subscribe<ExportPage>(s => Write(s.Data.Path, s.Data.Page));
            signalBus.Subscribe<WorkbookDirty>(_ => SetWorkbookDirty());
            signalBus.Subscribe<WorkbookClosed>(_ => IsCurrentWorkbookClosing = false);
            signalBus.Subscribe<AddRecorderToWorkbook>(s => s.Data.AddPersistenceLevel(PersistenceLevel.Workbook));
            signalBus.Subscribe<RemoveRecorderFromWorkbook>(s => RemoveRecorder(s.Data));
        }

        public Workbook CurrentWorkbook
        {
            get
            {
                lock (sync)
                {
                    return currentWorkbook;
                }
            }
        }

        public bool IsCurrentWorkbookClosing { get; private set; }

        public bool IsCurrentWorkbookDirty => CurrentWorkbook?.State.HasBitFlag(WorkbookState.Dirty) ?? false;

        public IEnumerable<IRecorder> Recorders => recordersService.Value.RecorderTypeControllers.SelectMany(c => c.Recorders);

        /// <summary>
        /// The sets of the previous workbook that the current one does not hold yet are added to it.
        /// </summary>
        public void AddCompositeSessionContainers(IList<CompositeSessionContainerModel> compositeSessionContainerModels)
        {
            var workbook = CurrentWorkbook;
            foreach (var model in compositeSessionContainerModels.Where(m => !workbook.CompositeSessionContainerModels.Contains(m)).ToList())
            {
                workbook.CompositeSessionContainerModels.Add(model);
            }
        }

        /// <summary>
        /// No other workbook can be opened or created while one is loading or closing.
        /// </summary>
        public bool CanChangeWorkbook()
        {
            lock (sync)
            {
                return !isLoading && !IsCurrentWorkbookClosing;
            }
        }

        public Workbook CreateDefaultWorkbook()
        {
            return new Workbook
            {
                Identity = Guid.NewGuid().ToString("N"),
                CompositeSessionContainerIdentifier = CompositeSessionContainerIdentifier.Empty
            };
        }

        /// <summary>
        /// The parameters of the displays (and the displays floated in them) of the visible pages, each once, as the
        /// displays' cached parameter set providers hold them.
        /// </summary>
        public IList<string> GetAllParametersOnVisiblePages()
        {
            var workbook = CurrentWorkbook;
            if (workbook == null)
            {
                return new List<string>();
            }

            return workbook.Pages.Where(p => p.IsVisible)
                           .SelectMany(p => AllDisplays(p.Displays))
                           .SelectMany(d => parameterSetProviderCacheService.GetCachedParameterSetsForScope(new ScopeIdentity(d.Identity)))
                           .Select(s => s.Identifier)
                           .Where(i => !string.IsNullOrEmpty(i))
                           .Distinct()
                           .ToList();
        }

        /// <summary>
        /// The colour of the loaded set with the number; the default colour when no such set is loaded.
        /// </summary>
        public AtlasColor GetSetColorByNumber(int setNumber)
        {
            return sessionService.CompositeSessionContainerControllers.FirstOrDefault(c => c.SetNumber == setNumber)?.SetColor ?? AtlasColor.Default;
        }

        /// <summary>
        /// The folder of the open workbook's file; the workbooks folder when it has none.
        /// </summary>
        public string GetWorkbookFolderPath()
        {
            var filePath = CurrentWorkbook?.FilePath;
            return string.IsNullOrEmpty(filePath) ? atlasEnvironmentInfoProvider.WorkbooksFolderPath : Path.GetDirectoryName(filePath);
        }

        /// <summary>
        /// The older program's export format is not in the tree: its display files are read as this program's own exports.
        /// </summary>
        public Display ImportA9Display(string fileName)
        {
            return ImportDisplay(fileName);
        }

        /// <summary>
        /// The older program's export format is not in the tree: its page files are read as this program's own exports.
        /// </summary>
        public Page ImportA9Page(string fileName)
        {
            return ImportPage(fileName);
        }

        /// <summary>
        /// The display read from the file, under new identities; null when no file is given or it does not hold a display.
        /// </summary>
        public Display ImportDisplay(string fileName)
        {
            return Read<Display>(fileName)?.Clone(null);
        }

        /// <summary>
        /// The page read from the file; null when no file is given or it does not hold a page.
        /// </summary>
        public Page ImportPage(string fileName)
        {
            return Read<Page>(fileName);
        }

        /// <summary>
        /// Whether a page or display of the open workbook shows the set with the number.
        /// </summary>
        public bool IsCompositeSessionContainerAssociated(int setNumber)
        {
            var workbook = CurrentWorkbook;
            return workbook != null &&
                   workbook.Pages.Any(p => p.CompositeSessionContainerSetNumber == setNumber ||
                                           AllDisplays(p.Displays).Any(d => d.CompositeSessionContainerSetNumber == setNumber));
        }

        public bool IsWorkbookLoadLocationValid(string fileName)
        {
            return !string.IsNullOrEmpty(fileName) && File.Exists(fileName);
        }

        /// <summary>
        /// Reads the workbook on the task pool; on the UI thread it becomes the current workbook, is announced and handed
        /// to the callback. A workbook that cannot be read is reported and the callback receives null.
        /// </summary>
        public void LoadAsync(string fileName, Action<Workbook> completionCallback)
        {
            lock (sync)
            {
                isLoading = true;
            }

            schedulerProvider.TaskPool.Schedule(() =>
            {
                Workbook workbook = null;
                Exception failure = null;
                try
                {
                    workbook = fileSerializer.Deserialize<Workbook>(fileName);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }

                schedulerProvider.Dispatcher.Schedule(() => CompleteLoad(fileName, workbook, failure, completionCallback));
            });
        }

        /// <summary>
        /// Asks whether to save a dirty workbook; on yes a workbook without a file is given one, and the caller saves it
        /// (<paramref name="saved"/>). False when the user cancelled the choice of that file, which is possible only with
        /// <paramref name="allowCancel"/>.
        /// </summary>
        public bool PromptAndSaveCurrentWorkbook(out bool saved, bool allowCancel, bool skipPromptToSave)
        {
            saved = false;
            var workbook = CurrentWorkbook;
            IsCurrentWorkbookClosing = true;

            if (workbook == null || skipPromptToSave || !IsCurrentWorkbookDirty)
            {
                return true;
            }

            if (dialogProvider.ShowYesNoMessageBox(string.Format(SavePromptText, workbook.Filename), SavePromptTitle) != DialogResult.Yes)
            {
                return true;
            }

            if (string.IsNullOrEmpty(workbook.FilePath))
            {
                var fileName = dialogProvider.ShowSaveFileDialog(PlatformResources.SaveFileDialogFilter, GetWorkbookFolderPath(), workbook.Filename);
                if (string.IsNullOrEmpty(fileName))
                {
                    return Cancel(allowCancel);
                }

                SetFile(workbook, fileName);
            }

            saved = true;
            return true;
        }

        /// <summary>
        /// Records whether the set is on the timeline; true when that changed.
        /// </summary>
        public bool RefreshCompositeSessionContainerIsOnTimeline(ICompositeSessionContainerController compositeSessionContainerController, bool isOnTimeline)
        {
            lock (sync)
            {
                if (setsOnTimeline.TryGetValue(compositeSessionContainerController.SetNumber, out var wasOnTimeline) && wasOnTimeline == isOnTimeline)
                {
                    return false;
                }

                setsOnTimeline[compositeSessionContainerController.SetNumber] = isOnTimeline;
                return true;
            }
        }

        /// <summary>
        /// Writes the open workbook to its file again.
        /// </summary>
        public void ReSaveWorkBook()
        {
            var workbook = CurrentWorkbook;
            if (workbook != null && !string.IsNullOrEmpty(workbook.FilePath))
            {
                Save(workbook, workbook.FilePath);
            }
        }

        public void SaveWorkbookAs(Workbook workbook, string fileName)
        {
            Save(workbook, fileName);
        }

        public void SetCurrentWorkbook(Workbook workbook)
        {
            lock (sync)
            {
                currentWorkbook = workbook;
                setsOnTimeline.Clear();
            }

            IsCurrentWorkbookClosing = false;
        }

        public void SetWorkbookDirty()
        {
            var workbook = CurrentWorkbook;
            if (workbook == null || workbook.State.HasBitFlag(WorkbookState.Dirty))
            {
                return;
            }

            workbook.State |= WorkbookState.Dirty;
            signalBus.Send(new WorkbookStateChanged(workbook.State));
        }

        /// <summary>
        /// The folder that holds the earlier versions of the open workbook's file, when there is one.
        /// </summary>
        public bool TryGetCurrentWorkbookBackupLocation(out string directoryPath)
        {
            var filePath = CurrentWorkbook?.FilePath;
            directoryPath = string.IsNullOrEmpty(filePath) ? null : GetBackupFolder(filePath);
            return directoryPath != null && Directory.Exists(directoryPath);
        }

        private static IEnumerable<Display> AllDisplays(IEnumerable<Display> displays)
        {
            return displays.SelectMany(d => new[] { d }.Concat(AllDisplays(d.Displays)));
        }

        private static string GetBackupFolder(string filePath)
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(filePath)), BackupFolderName);
        }

        private static void SetFile(Workbook workbook, string fileName)
        {
            workbook.FilePath = fileName;
            workbook.Filename = Path.GetFileName(fileName);
        }

        /// <summary>
        /// The recorder is no longer kept with the workbook, and its mappings leave the sets that the workbook saves.
        /// </summary>
        private void RemoveRecorder(Guid recorderId)
        {
            foreach (var controller in sessionService.CompositeSessionContainerControllers)
            {
                controller.CompositeSessionContainerModel.RecorderMappings.RemoveAll(m => m.RecorderId == recorderId);
            }

            Recorders.FirstOrDefault(r => r.InstanceIdentifier == recorderId)?.RemovePersistenceLevel(PersistenceLevel.Workbook);
        }

        private bool Cancel(bool allowCancel)
        {
            if (!allowCancel)
            {
                return true;
            }

            IsCurrentWorkbookClosing = false;
            return false;
        }

        private void CompleteLoad(string fileName, Workbook workbook, Exception failure, Action<Workbook> completionCallback)
        {
            lock (sync)
            {
                isLoading = false;
            }

            if (workbook == null)
            {
                var reason = failure?.Message ?? "the file holds no workbook";
                logger.Error(string.Format(LoadFailedText, fileName, reason), failure);
                signalBus.SendErrorMessage(string.Format(LoadFailedText, fileName, reason));
                completionCallback?.Invoke(null);
                return;
            }

            SetFile(workbook, fileName);
            workbook.State = WorkbookState.Loaded;
            SetCurrentWorkbook(workbook);
            signalBus.Send(new WorkbookLoaded(workbook));
            signalBus.Send(new WorkbookStateChanged(workbook.State));
            completionCallback?.Invoke(workbook);
        }

        private T Read<T>(string fileName) where T : class
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            try
            {
                return fileSerializer.Deserialize<T>(fileName);
            }
            catch (Exception ex)
            {
                logger.Warning($"Could not read {typeof(T).Name} from {fileName}", ex);
                return null;
            }
        }

        /// <summary>
        /// Writes the workbook to the file, which it is then known by, and announces it as saved and clean. The workbook
        /// holds the program's sets as they are, each with the composite sessions loaded in it (their sessions' keys,
        /// connections and instance identifiers), which open again with it.
        /// </summary>
        private void Save(Workbook workbook, string fileName)
        {
            workbook.CompositeSessionContainerModels = sessionService.CompositeSessionContainerControllers.OrderBy(c => c.SetNumber).Select(c =>
            {
                c.CompositeSessionContainerModel.CompositeSessions = c.CompositeSessions.Select(s => s.CompositeSessionModel).ToList();
                return c.CompositeSessionContainerModel;
            }).ToList();
            SetFile(workbook, fileName);
            workbook.State = WorkbookState.Loaded;
            Write(fileName, workbook);
            signalBus.Send(new WorkbookSaved(workbook));
            signalBus.Send(new WorkbookStateChanged(workbook.State));
        }

        private void Write<T>(string fileName, T value)
        {
            if (File.Exists(fileName))
            {
                var backupFolder = GetBackupFolder(fileName);
                Directory.CreateDirectory(backupFolder);
                File.Copy(fileName, Path.Combine(backupFolder, Path.GetFileName(fileName)), true);
            }

            fileSerializer.Serialize(fileName, value, true);
        }
    }
}
