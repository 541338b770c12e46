using System;
using System.Collections.Generic;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Model;
using ZenteRix.Api.Recorders;

namespace ZenteRix.Api.Presentation.Workbooks
{
    /// <summary>
    /// The current workbook: creating, loading, saving and importing workbooks, pages and displays, and
    /// the workbook's association with the session sets (composite session containers).
    /// </summary>
    public interface IWorkbookService
    {
        Workbook CurrentWorkbook { get; }

        bool IsCurrentWorkbookClosing { get; }

        bool IsCurrentWorkbookDirty { get; }

        /// <summary>
        /// The recorders of the open workbook.
        /// </summary>
        IEnumerable<IRecorder> Recorders { get; }

        void AddCompositeSessionContainers(IList<CompositeSessionContainerModel> compositeSessionContainerModels);

        bool CanChangeWorkbook();

        Workbook CreateDefaultWorkbook();

        IList<string> GetAllParametersOnVisiblePages();

        AtlasColor GetSetColorByNumber(int setNumber);

        string GetWorkbookFolderPath();

        Display ImportA9Display(string fileName);

        Page ImportA9Page(string fileName);

        Display ImportDisplay(string fileName);

        Page ImportPage(string fileName);

        bool IsCompositeSessionContainerAssociated(int setNumber);

        bool IsWorkbookLoadLocationValid(string fileName);

        /// <summary>
        /// Starts loading the workbook; the callback receives it once it has loaded.
        /// </summary>
        void LoadAsync(string fileName, Action<Workbook> completionCallback);

        /// <summary>
        /// False when the user cancelled; <paramref name="saved"/> tells whether the workbook was saved.
        /// </summary>
        bool PromptAndSaveCurrentWorkbook(out bool saved, bool allowCancel, bool skipPromptToSave);

        /// <summary>
        /// Records whether the set is on the timeline; true when that changed.
        /// </summary>
        bool RefreshCompositeSessionContainerIsOnTimeline(ICompositeSessionContainerController compositeSessionContainerController, bool isOnTimeline);

        void ReSaveWorkBook();

        void SaveWorkbookAs(Workbook workbook, string fileName);

        void SetCurrentWorkbook(Workbook workbook);

        /// <summary>
        /// Marks the open workbook as having unsaved changes.
        /// </summary>
        void SetWorkbookDirty();

        bool TryGetCurrentWorkbookBackupLocation(out string directoryPath);
    }
}
