/*
 * Keeps observable lists of recent profiler snapshots in step with a settings-backed storage.
 * ForceInitializeAsync loads and synchronously refreshes stored snapshots on a background task. It
 * then registers them through ExecuteOrQueue and only afterwards subscribes to the storage Changed
 * event. myAllSnapshots holds every accepted snapshot by Id, while two read-only ListEvents, each
 * with an Id lookup, expose the subsets shown in the list and the temporary ones. Public add,
 * remove, rename and save operations update storage and files first, then re-sort the snapshot
 * into these lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.Progress;
using JetBrains.Application.Threading;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Application.UI.Components;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Exceptions;
using JetBrains.Common.Util.Snapshot.Recent;
using JetBrains.DataFlow;
using JetBrains.DataFlow.StandardPreconditions;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Profiler.ProfilingSessions.RecentSnapshots;
using JetBrains.Profiler.ProfilingSessions.ShellComponents.RecentSnapshots.Storage;
using JetBrains.Profiler.Snapshot.Storage;
using JetBrains.Util;
using JetBrains.Util.Logging;
using IThreading = JetBrains.Application.Threading.IThreading;

namespace JetBrains.Profiler.ProfilingSessions.ShellComponents.RecentSnapshots.LiveCollection
{
  [ShellComponent]
  public partial class RecentSnapshotsCollection : IRecentSnapshotsCollection
  {
    private static readonly ILogger ourLogger = Logger.GetLogger<RecentSnapshotsCollection>();
    
    private readonly Lifetime myLifetime;
    
    /// <summary>
    /// Every snapshot accepted so far, keyed by Id, including ones kept out of both visible lists
    /// because their index file was missing when added; change handling ignores Ids not found here.
    /// </summary>
    private readonly Dictionary<string, ILiveRecentSnapshot> myAllSnapshots;
    /// <summary>
    /// Snapshots whose ShowInList was true when they were added or re-evaluated; mySnapshotsLookup
    /// mirrors it by Id so membership checks need no list scan.
    /// </summary>
    private readonly ListEvents<ILiveRecentSnapshot> mySnapshots;
    private readonly Dictionary<string, ILiveRecentSnapshot> mySnapshotsLookup;
    /// <summary>
    /// Temporary snapshots, with myTempSnapshotsLookup as its Id mirror, kept independently of the
    /// shown list, so one snapshot can be in both.
    /// </summary>
    private readonly ListEvents<ILiveRecentSnapshot> myTempSnapshots;
    private readonly Dictionary<string, ILiveRecentSnapshot> myTempSnapshotsLookup;
    private readonly LiveSettingsRecentSnapshotsStorage mySnapshotsStorage;
    private readonly IThreading myThreading;

    /// <summary>
    /// Both lists are made read-only with this token, and every mutation below passes it, so
    /// consumers of Snapshots and TempSnapshots can only observe changes.
    /// </summary>
    private static readonly ReadonlyToken ourReadonlyToken = new ReadonlyToken(nameof(RecentSnapshotsCollection));

    /// <summary>
    /// Once set, later calls to ForceInitializeAsync return a completed task without loading again.
    /// </summary>
    private bool myIsInitializeForced;

    public RecentSnapshotsCollection(
      Lifetime lifetime,
      [NotNull] IThreading threading,
      [NotNull] LiveSettingsRecentSnapshotsStorage snapshotsStorage,
      [CanBeNull] IIsApplicationActiveState applicationActiveState = null)
    {
      mySnapshotsStorage = snapshotsStorage ?? throw new ArgumentNullException(nameof(snapshotsStorage));
      myThreading = threading ?? throw new ArgumentNullException(nameof(threading));

      myLifetime = lifetime;
      
      myAllSnapshots = new Dictionary<string, ILiveRecentSnapshot>();
      
      mySnapshots = new ListEvents<ILiveRecentSnapshot>(myLifetime, $"{nameof(RecentSnapshotsCollection)}.{nameof(mySnapshots)}") {SuppressItemErrors = true}.EnsureReadonly(ourReadonlyToken);
      mySnapshotsLookup = new Dictionary<string, ILiveRecentSnapshot>();
      myTempSnapshots = new ListEvents<ILiveRecentSnapshot>(myLifetime, $"{nameof(RecentSnapshotsCollection)}.{nameof(myTempSnapshots)}") { SuppressItemErrors = true }.EnsureReadonly(ourReadonlyToken);
      myTempSnapshotsLookup = new Dictionary<string, ILiveRecentSnapshot>();

      if (applicationActiveState != null)
      {
        // Whenever the application becomes active, every known snapshot is refreshed; the values
        // are copied with ToArray so the dictionary may change during the refresh without breaking
        // the loop.
        applicationActiveState.IsApplicationActive.ToDataProvider().Subscribe(lifetime, isActive =>
        {
          if (!isActive)
            return;
          
          ourLogger.LogMessage(LoggingLevel.TRACE, "Refreshing recent snapshots");
          foreach (var snapshot in myAllSnapshots.Values.ToArray())
            RefreshSnapshot(snapshot);
        });
      }
    }
    
    public ICollectionEvents<ILiveRecentSnapshot> TempSnapshots => myTempSnapshots;
    public ICollectionEvents<ILiveRecentSnapshot> Snapshots => mySnapshots;

    public Task ForceInitializeAsync()
    {
      if(myIsInitializeForced) 
        return Task.CompletedTask;

      myIsInitializeForced = true;
      // Loading runs as a background task bound to myLifetime.
      return myThreading.Tasks.StartNew(myLifetime, Scheduling.AsyncBackground, LoadSnapshots);
    }
    
    private void LoadSnapshots()
    {
      ourLogger.LogMessage(LoggingLevel.TRACE, "Loading recent snapshots");
      
      IEnumerable<ILiveRecentSnapshot> snapshots = mySnapshotsStorage.LoadStoredSnapshots();
      foreach (var snapshot in snapshots)
      {
        // Each stored snapshot is refreshed on the background thread, so its state is current
        // before it is published to the lists.
        mySnapshotsStorage.RefreshSnapshotSynchronously(snapshot);
      }

      // List mutation is handed to ExecuteOrQueue, and the Changed subscription is attached only
      // after the initial snapshots are registered, so change handling finds them in
      // myAllSnapshots.
      myThreading.ExecuteOrQueue(myLifetime, nameof(RecentSnapshotsCollection) + "." + nameof(LoadSnapshots), () =>
      {
        foreach (var snapshot in snapshots)
        {
          ProcessAddedSnapshot(snapshot);
        }

        mySnapshotsStorage.Changed.Advise(myLifetime, OnSnapshotsChanged);
      });
    }
    
    public void RefreshSnapshot([NotNull] IRecentSnapshot snapshot)
    {
      if (snapshot == null)
        throw new ArgumentNullException(nameof(snapshot));

      mySnapshotsStorage.RefreshSnapshot(snapshot);
    }
    
    public void AddPreparedSnapshot(
      [NotNull] FileSystemPath snapshotPath,
      [NotNull] IRecentSnapshotInfoReader reader,
      bool isTemporary,
      [CanBeNull] string name,
      [CanBeNull] DateTime? creationDate = null,
      [CanBeNull] DateTime? lastOpenedDate = null)
    {
      if (snapshotPath == null)
        throw new ArgumentNullException(nameof(snapshotPath));

      if (reader == null)
        throw new ArgumentNullException(nameof(reader));
      
      // Duplicates are detected by index path, and only among snapshots in the shown list.
      if (this.Snapshots.Any(a => a.IndexFilePath.Value == snapshotPath))
        throw new ArgumentException("Snapshot is already in list.", nameof(snapshotPath));

      mySnapshotsStorage.AddSnapshot(snapshotPath, reader, isTemporary, name, creationDate, lastOpenedDate);

      // The entry is written to storage first; if a live snapshot cannot then be loaded for the
      // path, nothing is added to the lists.
      if (mySnapshotsStorage.TryLoadLiveSnapshot(myLifetime, snapshotPath, out var snapshot))
      {
        ProcessAddedSnapshot(snapshot);
      }
    }

    public bool TryRemoveSnapshot([NotNull] IRecentSnapshot snapshot, bool removeFromDisk = true, bool throwOnFail = false)
    {
      if (snapshot == null)
        throw new ArgumentNullException(nameof(snapshot));

      // Only snapshots in the shown or temporary list qualify; one known only to myAllSnapshots is
      // rejected.
      if (!mySnapshotsLookup.ContainsKey(snapshot.Id) && !myTempSnapshotsLookup.ContainsKey(snapshot.Id))
        throw new ArgumentException("Snapshot is not in list.", nameof(snapshot));

      if (removeFromDisk && !snapshot.IsTemporary.Value)
        throw new ArgumentException("Saved snapshots cannot be removed from disk.", nameof(snapshot));

      // File deletion reports failure only when a snapshot file is locked; the result is then
      // false, or an exception when throwOnFail is set.
      if (removeFromDisk && !TryRemoveSnapshotFiles(snapshot.IndexFilePath.Value))
      {
        if(throwOnFail)
          throw new ApplicationException($"Unable to delete the snapshot: The file '{snapshot.IndexFilePath.Value}' is locked.");
        return false;
      }

      // Three outcomes: a temporary snapshot kept on disk is only hidden, leaving TempSnapshots
      // because IsTemporary is unchanged; a deleted temporary snapshot or a saved one is dropped
      // from storage, from every list, and has its lifetime ended.
      if (!removeFromDisk && snapshot.IsTemporary.Value)
      {
        snapshot.ShowInList.Value = false;
        ProcessChangedSnapshot(snapshot);
      }
      else
      {
        mySnapshotsStorage.TryRemoveSnapshot(snapshot);
        ProcessRemovedSnapshot(snapshot.Id);
      }
      
      return true;
    }

    public bool TryRenameSnapshot([NotNull] IRecentSnapshot snapshot, [NotNull] string newIndexFileNameWithoutExt, bool throwOnFail = false)
    {
      if (snapshot == null)
        throw new ArgumentNullException(nameof(snapshot));

      if (newIndexFileNameWithoutExt.IsNullOrEmpty())
        throw new ArgumentNullException(nameof(newIndexFileNameWithoutExt));

      // Renaming to the current name succeeds without touching files or storage.
      if (snapshot.IndexFilePath.Value.NameWithoutExtension.Equals(newIndexFileNameWithoutExt))
        return true;

      try
      {
        // Holds the full old index path; its directory is removed afterwards if the rename left it
        // empty.
        var oldIndexFileNameWithoutExt = snapshot.IndexFilePath.Value;
        var newSnapshotFile = SnapshotUtil.RenameSnapshot(snapshot.IndexFilePath.Value, snapshot.StartTimeUtc.ToLocalTime(), newIndexFileNameWithoutExt, snapshot.IsTemporary.Value, NullProgressIndicator.Create());
        if(!mySnapshotsStorage.TryRenameSnapshot(snapshot, newSnapshotFile, newSnapshotFile.NameWithoutExtension))
          return false;
        
        SnapshotUtil.TryDeleteDirectoryIfEmpty(oldIndexFileNameWithoutExt.Directory);
        return true;
      }
      catch
      {
        if(throwOnFail)
          throw;
        return false;
  
      }
    }

    public bool TrySetSnapshotAsSaved([NotNull] IRecentSnapshot tempSnapshot, [NotNull] FileSystemPath savedSnapshotPath, bool throwOnFail = false)
    {
      if (tempSnapshot == null)
        throw new ArgumentNullException(nameof(tempSnapshot));

      if (savedSnapshotPath.IsNullOrEmpty())
        throw new ArgumentNullException(nameof(savedSnapshotPath));

      try
      {
        // The temporary path is captured before storage switches the snapshot to the saved path,
        // so the old temporary files can still be deleted; deletion errors are logged and ignored.
        var tempSnapshotPath = tempSnapshot.IndexFilePath.Value;
        if(!mySnapshotsStorage.TrySetSnapshotAsSaved(tempSnapshot, savedSnapshotPath))
          return false;
        
        ourLogger.CatchSilent(() => SnapshotUtil.Delete(NullProgressIndicator.Create(), tempSnapshotPath, recursive: true, true));

        // Re-evaluates list membership for the snapshot's updated state.
        ProcessChangedSnapshot(tempSnapshot);
        return true;
      }
      catch (Exception e)
      {
        ourLogger.LogException(e);
        if (throwOnFail)
          throw;
        return false;
      }
    }

    /// <summary>
    /// Re-sorts an already known snapshot into both lists. Entry needs the flag set and an existing
    /// index file, but removal happens only when the flag is cleared. So a shown snapshot whose
    /// file disappears stays listed, and one with ShowInList true but no file is neither added nor
    /// removed.
    /// </summary>
    private void ProcessChangedSnapshot([NotNull] IRecentSnapshot snapshotInfo)
    {
      ourLogger.LogMessage(LoggingLevel.TRACE, $"Processing recent snapshot change with Id: '{snapshotInfo.Id}'");
      
      if (!myAllSnapshots.ContainsKey(snapshotInfo.Id))
      {
        ourLogger.LogMessage(LoggingLevel.WARN, "Recent snapshot has not been added yet.");
        return;
      }
      
      Process(snapshotInfo, 
        snapshotInfo.ShowInList.Value && snapshotInfo.IndexFilePath.Value.IsValidAndExistFile(), 
        !snapshotInfo.ShowInList.Value, 
        mySnapshots, 
        mySnapshotsLookup);
      
      Process(snapshotInfo, 
        snapshotInfo.IsTemporary.Value && snapshotInfo.IndexFilePath.Value.IsValidAndExistFile(), 
        !snapshotInfo.IsTemporary.Value, 
        myTempSnapshots, 
        myTempSnapshotsLookup);
      
      return;

      // Adding takes precedence over removing and is skipped when the Id is already present; a
      // snapshot that is not already live is loaded by Id from storage, and one that cannot be
      // loaded is logged and left out.
      void Process(IRecentSnapshot recentSnapshotInfo, bool shouldBeAdded, bool shouldBeRemoved, ListEvents<ILiveRecentSnapshot> snapshots, Dictionary<string, ILiveRecentSnapshot> snapshotsLookup)
      {
        if (shouldBeAdded)
        {
          if (snapshotsLookup.ContainsKey(recentSnapshotInfo.Id))
            return;

          var snapshot = recentSnapshotInfo as ILiveRecentSnapshot;
          if (snapshot == null && !mySnapshotsStorage.TryLoadLiveSnapshotById(myLifetime, recentSnapshotInfo.Id, out snapshot))
          {
            ourLogger.Log(LoggingLevel.WARN, $"Changed recent snapshot cannot be added to collection. Id: '{recentSnapshotInfo.Id}', Path: '{recentSnapshotInfo.IndexFilePath.Value}'");
            return;
          }

          snapshotsLookup.Add(recentSnapshotInfo.Id, snapshot);
          snapshots.Add(snapshot, ourReadonlyToken);
        }
        else if (shouldBeRemoved)
        {
          if (!snapshotsLookup.TryGetValue(recentSnapshotInfo.Id, out var snapshot))
            return;

          snapshotsLookup.Remove(snapshot.Id);
          snapshots.Remove(snapshot, ourReadonlyToken);
        }
      }
    }

    /// <summary>
    /// Registers a new snapshot; an Id seen before is ignored. It goes into myAllSnapshots even
    /// without an index file, and is kept out of the lists only when both IsIndexFileExists is
    /// false and the path does not name an existing file.
    /// </summary>
    private void ProcessAddedSnapshot(ILiveRecentSnapshot snapshot)
    {
      ourLogger.LogMessage(LoggingLevel.TRACE, $"Processing recent snapshot add. Id: '{snapshot.Id}', path: '{snapshot.IndexFilePath.Value}'");
      if (myAllSnapshots.ContainsKey(snapshot.Id))
        return;

      myAllSnapshots.Add(snapshot.Id, snapshot);
      
      if (!snapshot.IsIndexFileExists.Value && !snapshot.IndexFilePath.Value.IsValidAndExistFile())
        return;
      
      if (snapshot.ShowInList.Value)
      {
        mySnapshotsLookup.Add(snapshot.Id, snapshot);
        mySnapshots.Add(snapshot, ourReadonlyToken);
      }

      if (snapshot.IsTemporary.Value)
      {
        myTempSnapshotsLookup.Add(snapshot.Id, snapshot);
        myTempSnapshots.Add(snapshot, ourReadonlyToken);
      }
    }

    /// <summary>
    /// Drops the snapshot from every dictionary and list, then ends a LiveRecentSnapshot's
    /// lifetime, suppressing errors from that termination.
    /// </summary>
    private void ProcessRemovedSnapshot(string snapshotId)
    {
      ourLogger.LogMessage(LoggingLevel.TRACE, $"Processing recent snapshot remove. Id: {snapshotId}");
      
      if (!myAllSnapshots.TryGetValue(snapshotId, out var snapshot))
      {
        ourLogger.LogMessage(LoggingLevel.WARN, "Recent snapshot has not been added yet.");
        return;
      }

      myAllSnapshots.Remove(snapshotId);
      
      mySnapshotsLookup.Remove(snapshotId);
      mySnapshots.Remove(snapshot, ourReadonlyToken);

      myTempSnapshotsLookup.Remove(snapshotId);
      myTempSnapshots.Remove(snapshot, ourReadonlyToken);

      if (snapshot is LiveRecentSnapshot liveRecentSnapshot)
      {
        ourLogger.CatchSilent(() => liveRecentSnapshot.LifetimeDef.Terminate());
      }
    }

    /// <summary>
    /// Returns false only when a snapshot file is locked for writing; any other error is logged,
    /// followed by a per-file cleanup attempt, and still counts as success.
    /// </summary>
    private static bool TryRemoveSnapshotFiles(FileSystemPath indexFile)
    {
      try
      {
        var isFileLocked = SnapshotUtil.GetFiles(indexFile).Any(FilesEx.IsFileLockedForWrite);
        if (isFileLocked)
        {
          return false;
        }

        SnapshotUtil.Delete(NullProgressIndicator.Create(), indexFile, recursive: true, true);
      }
      catch(Exception ex)
      {
        ourLogger.LogExceptionSilently(ex);
        TryRemoveSnapshotArtifacts(indexFile);
      }

      return true;
    }

    /// <summary>
    /// Deletes files next to the index whose names start with the index file name plus a dot, such
    /// as "run.dtp.0001" for "run.dtp", logging each failure. The directory is removed only if
    /// every such file was deleted.
    /// </summary>
    private static void TryRemoveSnapshotArtifacts(FileSystemPath indexFile)
    {
      var hasLeftArtifacts = false;
      foreach (var file in indexFile.Directory.GetChildFiles(indexFile.Name + ".*").ToArray())
        try
        {
          file.Delete();
        }
        catch (Exception e)
        {
          ourLogger.LogException(e);
          hasLeftArtifacts = true;
        }

      if (!hasLeftArtifacts)
      {
        ourLogger.CatchIgnore(() => SnapshotUtil.TryDeleteDirectoryIfEmpty(indexFile.Directory));
      }
    }
  }
}
