/*
 * Maps session keys to session folders under one or more filestream root paths. On first use,
 * Initialise builds a list of RootPathFolderMap entries, one for each "*.bin" subdirectory found
 * or created under each distinct root path from the database connections. DefaultRootPath is used
 * when there are no connections, or for a connection whose root path is empty. A lookup first
 * checks each map's in-memory Sessions, then scans the disk for a directory named after the
 * session key and records any hit in that map. Adding a root path swaps in a new list under
 * rootPathFolderMapsLock instead of editing the old one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using SELNEVO.Core;

using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.Adapters;
using PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Repositories.Filestream
{
  internal sealed class RootPathFolderMapper : IRootPathFolderMapperInternal, IDisposable
  {
    /// <summary>
    /// Passed to CreateDirectory by AddSessionFolder(sessionKey, rootPath); a null result is turned
    /// into a TimeoutException that quotes this value.
    /// </summary>
    private const   int                                  DirectoryCreationTimeout = 7000; //Timeout in ms
    /// <summary>
    /// Used when there are no database connections at all, and for any connection whose RootPath is
    /// null or empty.
    /// </summary>
    private const   string                               DefaultRootPath          = @"C:\SQLRace_Filestream";
    private readonly IConnectionManager                  dbConnectionManager;
    private readonly IDirectoryAdapter                   directoryAdapter;
    private readonly IDirectoryInfoFactory               directoryInfoFactory;
    private readonly IPathAdapter                        pathAdapter;
    private readonly IRootPathFolderMapFactory           rootPathFolderMapFactory;
    private          bool                                disposed;
    /// <summary>
    /// Always read through RootPathFolderMaps so that initialisation runs first. The list itself is
    /// replaced as a whole, but lookups add keys to the Sessions of its entries in place.
    /// </summary>
    private          IReadOnlyList<RootPathFolderMap>    rootPathFolderMaps;
    /// <summary>
    /// Guards only the one-time build in Initialise; replacing the list is guarded by
    /// rootPathFolderMapsLock.
    /// </summary>
    private readonly object                              initialisationLock     = new object();
    private readonly object                              rootPathFolderMapsLock = new object();

    public RootPathFolderMapper(IPathAdapter pathAdapter,
      IDirectoryAdapter directoryAdapter,
      IDirectoryInfoFactory directoryInfoFactory,
      IRootPathFolderMapFactory rootPathFolderMapFactory,
      IConnectionManager dbConnectionManager)
    {
      this.directoryAdapter = directoryAdapter;
      this.directoryInfoFactory = directoryInfoFactory;
      this.pathAdapter = pathAdapter;
      this.rootPathFolderMapFactory = rootPathFolderMapFactory;
      this.dbConnectionManager = dbConnectionManager;
    }

    ~RootPathFolderMapper()
    {
      // Dispose(false) returns at its first check, so the finalizer does no work.
      Dispose(false);
    }

    public bool IsInitialised { get; private set; }

    /// <summary>
    /// The getter calls Initialise on every read, so the first caller triggers the build from the
    /// database connections. The setter's lock is re-entrant, so AddRootPathFoldersFrom can assign
    /// it while already holding the same lock.
    /// </summary>
    internal IReadOnlyList<RootPathFolderMap> RootPathFolderMaps
    {
      get 
      {
        Initialise();
        return this.rootPathFolderMaps;
      }
      private set 
      {
        lock (this.rootPathFolderMapsLock)
        {
          this.rootPathFolderMaps = value;
        }
      }
    }

    /// <summary>
    /// Adds a root path to the folder maps as indexed by the FFC.
    /// </summary>
    public void AddRootPath(string additionalRootPath)
    {
      this.Initialise();
      lock (this.rootPathFolderMapsLock)
      {
        // Ordinal prefix match on FullPath: with an entry whose FullPath is C:\Data\x.bin, a call
        // with C:\Data returns here and adds nothing.
        if (this.RootPathFolderMaps.Any(x => x != null && (x.FullPath?.StartsWith(additionalRootPath, StringComparison.Ordinal) ?? false)))
        {
          return;
        }

        this.AddRootPathFoldersFrom(additionalRootPath);
      }
    }

    public string Find(ConnectionContextBase context, SessionKey sessionKey)
    {
      var dbContext = context as DatabaseConnectionContext;
      if (dbContext == null)
      {
        // Non-database contexts pass a null root path, which makes FindInternal search every root.
        return this.Find(sessionKey, null);
      }

      return this.Find(dbContext, sessionKey);
    }

    /// <summary>
    /// For a given session key, creates a new folder for it.
    /// </summary>
    /// <param name="sessionKey"> The session key that is used to identify the folder.</param>
    /// <returns>The file path to the new session folder.</returns>
    public string AddSessionFolder(SessionKey sessionKey)
    {
      // Searches all roots, including the on-disk scan, so a folder left from an earlier run is
      // reused rather than created again.
      string existingFolder = this.Find(sessionKey, null);
      if (!string.IsNullOrEmpty(existingFolder))
      {
        return existingFolder;
      }

      // The new session always goes under the first map. First() throws InvalidOperationException
      // if no root path could be loaded.
      RootPathFolderMap rootPathMap       = this.RootPathFolderMaps.First();

      // The key is recorded before the directory exists, so a later Find returns this path even if
      // the creation below fails.
      rootPathMap.Sessions.Add(sessionKey);

      IDirectoryInfoAdapter    newSessionDirectory = this.directoryAdapter.CreateDirectory(this.pathAdapter.Combine(rootPathMap.FullPath, sessionKey.ToString()), 0);

      return newSessionDirectory.FullName;
    }

    public bool RemoveSessionFolder(SessionKey sessionKey, ConnectionContextBase context)
    {
      var dbContext = context as DatabaseConnectionContext;
      if (dbContext == null)
      {
        // string.Empty is treated like null by FindInternal, so the session is looked for under
        // every root.
        return RemoveSessionFolder(sessionKey, string.Empty);
      }

      return this.RemoveSessionFolder(sessionKey, dbContext.RootPath);
    }

    /// <summary>
    /// For a given Session Key and file system path, creates a new folder for the session and returns the full path.
    /// This is used to enable long file path overrides.
    /// </summary>
    /// <param name="sessionKey">The session key that is used to identify the folder.</param>
    /// <param name="rootPath">The file system path to use</param>
    /// <returns>The full path to the directory</returns>
    public string AddSessionFolder(SessionKey sessionKey, string rootPath)
    {
      try
      {
        var existingFolder = this.FindInternal(sessionKey, rootPath);

        // The Contains check confirms the result ends in the session folder. A map may list the
        // key while the folder is missing on disk; in that case it is created again below, with
        // the timeout.
        if (!string.IsNullOrEmpty(existingFolder) && existingFolder.Contains(sessionKey.ToString()))
        {
          if (this.directoryAdapter.Exists(existingFolder))
          {
            return existingFolder;
          }

          if (this.directoryAdapter.CreateDirectory(existingFolder, DirectoryCreationTimeout) == null)
          {
            throw new TimeoutException($"The directory {existingFolder} took longer than {DirectoryCreationTimeout} milliseconds to be created.");
          }

          return existingFolder;
        }

        if (this.RootPathFolderMaps == null)
        {
          Log.Error("Error in AddSessionFolder: RootPathFolderMaps is null");
          throw new Exception("Error in AddSessionFolder: RootPathFolderMaps is null");
        }

        if (this.RootPathFolderMaps.Any(x => x.RootPath == null))
        {
          var temp = this.RootPathFolderMaps.FirstOrDefault(x => x.RootPath == null);
          Log.Error("Error in AddSessionFolder: a RootPath is null " + temp?.FullPath);
          throw new Exception("Error in AddSessionFolder: a RootPath is null");
        }

        // Exact match on RootPath.FullName. When nothing matches, the root is loaded first, and
        // then the first entry whose RootPath.FullName starts with rootPath is used. First()
        // throws if none does, and the catch below logs that.
        var rootPathMap = this.RootPathFolderMaps.FirstOrDefault(rp => rp.RootPath?.FullName == rootPath);
        if (rootPathMap == null)
        {
          AddRootPath(rootPath);
          rootPathMap = this.RootPathFolderMaps.First(rp => rp.RootPath?.FullName?.StartsWith(rootPath, StringComparison.Ordinal) == true);
        }

        if (rootPathMap == null)
        {
          Log.Error("Error in AddSessionFolder: rootPathMap is null " + rootPath + " ");
          foreach (var rp in this.RootPathFolderMaps)
          {
            Log.Error($"Error in AddSessionFolder: a rp.RootPath is {rp.RootPath} ");
          }

          throw new Exception("Error in AddSessionFolder: rootPathMap is null");
        }

        if (rootPathMap.Sessions == null)
        {
          Log.Error("Error in AddSessionFolder: rootPathMap.Sessions is null");
          throw new Exception("Error in AddSessionFolder: rootPathMap.Sessions is null");
        }

        // Adds the key only if it is absent, because FindInternal may already have registered it
        // during its disk scan.
        if (!rootPathMap.Sessions.Contains(sessionKey))
        {
          rootPathMap.Sessions.Add(sessionKey);
        }

        var path = this.pathAdapter.Combine(rootPathMap.FullPath, sessionKey.ToString());
        var newDirectory = this.directoryAdapter.CreateDirectory(path, DirectoryCreationTimeout);
        if (newDirectory == null)
        {
          throw new TimeoutException($"The directory {path} took longer than {DirectoryCreationTimeout} milliseconds to be created.");
        }

        return newDirectory.FullName;
      }
      catch (Exception ex)
      {
        // Logs the inputs and every map's fields and flushes the log. The bare throw then rethrows
        // the original exception with its stack trace.
        Log.Error($"Error in AddSessionFolder. Input parameter rootPath:{rootPath} sessionKey:{sessionKey}", ex);

        if (this.RootPathFolderMaps != null)
        {
          foreach (var rootPathFolder in this.RootPathFolderMaps)
          {
            Log.Error($"rootPathFolder DefaultFolder:{rootPathFolder.DefaultFolder} FullPath:{rootPathFolder.FullPath} PathGuid:{rootPathFolder.PathGuid} RootPath:{rootPathFolder.RootPath} RootPath?.FullName:{rootPathFolder.RootPath?.FullName}");
          }
        }

        Log.Flush();

        throw;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Works in two stages. First it looks for a map whose Sessions holds the key and returns
    /// Combine(FullPath, key) without touching the disk. Example: with rootPath D:\Race and an
    /// entry whose RootPath.FullName is D:\Race\a.bin holding the key, the result is that entry's
    /// FullPath plus the key. Otherwise it scans each candidate RootPath for a top-level directory
    /// named after the key. It returns the full name of the first one found, or string.Empty if
    /// there is none.
    /// </summary>
    private string FindInternal(SessionKey sessionKey, string rootPath)
    {
      RootPathFolderMap rootPathFolder;

      // A null or empty rootPath means every map is a candidate. Otherwise only maps whose
      // RootPath.FullName starts with rootPath (ordinal) are considered.
      var determineRootPath = !string.IsNullOrEmpty(rootPath);

      if (determineRootPath)
      {
        rootPathFolder = this.RootPathFolderMaps.FirstOrDefault(x => x.RootPath?.FullName?.StartsWith(rootPath, StringComparison.Ordinal) == true && x.Sessions.Contains(sessionKey));
      }
      else
      {
        rootPathFolder = this.RootPathFolderMaps.FirstOrDefault(x => x.Sessions.Contains(sessionKey));
      }

      if (rootPathFolder != null)
      {
        return this.pathAdapter.Combine(rootPathFolder.FullPath, sessionKey.ToString());
      }

      IEnumerable<RootPathFolderMap> candidateRootPathFolders;

      if (determineRootPath)
      {
        candidateRootPathFolders = this.RootPathFolderMaps.Where(x => x.RootPath?.FullName?.StartsWith(rootPath, StringComparison.Ordinal) == true);
      }
      else
      {
        candidateRootPathFolders = this.RootPathFolderMaps;
      }

      var result = string.Empty;

      foreach (var tmpRootPathFolder in candidateRootPathFolders)
      {
        var exportFiles = tmpRootPathFolder.RootPath.EnumerateDirectories(sessionKey.ToString(), SearchOption.TopDirectoryOnly).ToList();
        if (exportFiles.Any())
        {
          // Recording the hit means the next lookup for this key is answered by the first stage,
          // without enumerating directories.
          tmpRootPathFolder.Sessions.Add(sessionKey);
          result = exportFiles.First().FullName;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// For a given session key, returns the path to the folder if it exists.
    /// </summary>
    /// <param name="sessionKey"></param>
    /// <returns>Full path to session folder.</returns>
    public string Find(SessionKey sessionKey, string rootPath)
    {
      return this.FindInternal(sessionKey, rootPath);
    }

    public string Find(DatabaseConnectionContext dbContext, SessionKey sessionKey)
    {
      return this.FindInternal(sessionKey, dbContext.RootPath);
    }

    /// <summary>
    /// For a given session key and file system path, returns the path to the folder if it exists.
    /// </summary>
    /// <param name="sessionKey"></param>
    /// <param name="rootPath"></param>
    /// <param name="fileName"></param>
    /// <returns>Full path to session folder.</returns>
    public string Find(SessionKey sessionKey, string rootPath, string fileName)
    {
      // Looks first for fileName anywhere under the session's own folder. If that finds nothing,
      // each root's directory named by Guid.Empty is searched, and the first match wins.
      var exportFilePath = this.Find(sessionKey, rootPath);

      if (!string.IsNullOrEmpty(exportFilePath))
      {
        var exportFiles = this.directoryAdapter.EnumerateFiles(exportFilePath, fileName, SearchOption.AllDirectories).ToList();
        if (exportFiles.Any())
        {
          return exportFiles.First();
        }
      }

      string sessionFilePath = string.Empty;
      // Not a big fan of this, but might as well look for the file in the general shared area at this point.
      foreach (RootPathFolderMap rootPathMap in this.RootPathFolderMaps)
      {
        if (rootPathMap.RootPath != null)
        {
          var defaultPaths = rootPathMap.RootPath.EnumerateDirectories(Guid.Empty.ToString(), SearchOption.TopDirectoryOnly).ToList();

          if (defaultPaths.Any())
          {
            var defaultSessionFile = this.directoryAdapter.EnumerateFiles(defaultPaths.First().FullName, fileName, SearchOption.AllDirectories).ToList();

            if (defaultSessionFile.Any())
            {
              sessionFilePath = defaultSessionFile.First();
              break;
            }
          }
        }
      }

      return sessionFilePath;
    }

    /// <summary>
    /// For a given session key, deletes the folder for it.
    /// </summary>
    /// <param name="sessionKey"></param>
    /// <returns></returns>
    public bool RemoveSessionFolder(SessionKey sessionKey, string rootPath)
    {
      // Returns false both when no folder is found and when the recursive delete throws. The
      // exception is logged and not rethrown.
      var sessionFolder = this.Find(sessionKey, rootPath);

      if (string.IsNullOrEmpty(sessionFolder))
      {
        Log.Warn("RootPathFolderMapper: Cannot delete session [{0}] folder as it does not exist within the paths setup.", sessionKey);
        return false;
      }

      try
      {
        this.directoryAdapter.Delete(sessionFolder, true);
      }
      catch (Exception err)
      {
        Log.Error(err, "RootPathFolderMapper: Cannot delete session [{0}] folder.", sessionKey);
        return false;
      }

      return true;
    }

    /// <summary>
    /// If the root directory is missing, it is created. A failure there, or an access, path-length
    /// or IO error while listing, is logged and leaves the list unchanged.
    /// </summary>
    private void AddRootPathFoldersFrom(string rootPath)
    {
      if (!this.directoryAdapter.Exists(rootPath))
      {
        try
        {
          Log.Warn("RootPath Not Found,  Attempting to Create [{0}].", rootPath);
          if (this.directoryAdapter.CreateDirectory(rootPath, 0) == null)
          {
            Log.Error("Could not Create [{0}]", rootPath);
            return;
          }
        }
        catch (Exception ex)
        {
          Log.Error("Could not Create [{0}]", rootPath, ex);

          return;
        }
      }

      IEnumerable<RootPathFolderMap> newRootPathFolderMaps;

      try
      {
        // ToList forces the lazy iterator to run inside this try. Without it, directory creation
        // and listing errors would escape later, outside these catch blocks.
        newRootPathFolderMaps = this.CheckPathRootAndBuildDirectoryInfoAdapter(rootPath.Trim())
          .Select(directoryInfo => this.rootPathFolderMapFactory.BuildRootPathFolderMap(directoryInfo, false))
          .ToList();
      }
      catch (UnauthorizedAccessException ex)
      {
        Log.Error(ex, "Error enumerating directory (Unauthorised Access): {0}", rootPath);
        return;
      }
      catch (System.IO.PathTooLongException ex)
      {
        Log.Error(ex, "Error enumerating directory (Path Too Long): {0}", rootPath);
        return;
      }
      catch (System.IO.IOException ex)
      {
        Log.Error(ex, "Error enumerating directory (IOException): {0}", rootPath);
        return;
      }

      lock (this.rootPathFolderMapsLock)
      {
        // Builds a new list from the old entries plus the new ones, so readers holding the
        // previous reference never see it change.
        this.RootPathFolderMaps = this.rootPathFolderMaps.Concat(newRootPathFolderMaps).ToList();
      }
    }

    /// <summary>
    /// This is an iterator, so nothing happens until it is enumerated. A path with no top-level
    /// "*.bin" directory gets exactly one, named with a new Guid plus ".bin". Otherwise every
    /// existing "*.bin" directory is wrapped and yielded.
    /// </summary>
    private IEnumerable<IDirectoryInfoAdapter> CheckPathRootAndBuildDirectoryInfoAdapter(string path)
    {
      if (!this.directoryAdapter.EnumerateDirectories(path, "*.bin", SearchOption.TopDirectoryOnly).Any())
      {
        // This can occur if the root path has been newly added.
        // The there are no sub-directories present.
        // We then create an additional directory for the root path.
        string uniqueId = Guid.NewGuid() + ".bin";
        string uniqueDirectory = this.pathAdapter.Combine(path, uniqueId);
        yield return this.directoryAdapter.CreateDirectory(uniqueDirectory, 0);
      }
      else
      {
        // Our previous file paths (other than the default file path "C:\SQLRace_Filestream") are stored as the subdirectory in the Session Folder of the parent directory e.g. "*\SQLRace_Filestream\*\*.bin"
        // e.g. C:/SQLRace_Filestream/5e8f5d3e-c9b7-480d-bfcf-44ff52f3c15e.bin
        // We therefore want to look for all the subdirectories (*.bin) of this directory.
        var subDirectories = this.directoryAdapter.EnumerateDirectories(path, "*.bin", SearchOption.TopDirectoryOnly); 
        foreach (var tmpSubDirectory in subDirectories)
        {
          yield return this.directoryInfoFactory.BuildDirectoryInfo(tmpSubDirectory);
        }
      }
    }

    /// <summary>
    /// Runs once and only for explicit disposal. It empties the list and clears IsInitialised, so a
    /// later read of RootPathFolderMaps would build the list again.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (this.disposed || !disposing)
      {
        return;
      }

      this.disposed = true;

      this.RootPathFolderMaps = new List<RootPathFolderMap>();

      this.IsInitialised = false;
    }

    /// <summary>
    /// Double-checked locking: IsInitialised is set only after the build finishes, so concurrent
    /// first callers wait on the lock and then return at the inner check.
    /// </summary>
    public void Initialise()
    {
      if (this.IsInitialised)
      {
        return;
      }

      lock (this.initialisationLock)
      {
        if (this.IsInitialised)
        {
          return;
        }

        this.InitialiseRootFolderPaths();
        this.IsInitialised = true;
      }
    }

    private void InitialiseRootFolderPaths()
    {
      // Writes the field directly, since this runs under initialisationLock before any other
      // reader can get past Initialise.
      this.rootPathFolderMaps = new List<RootPathFolderMap>();

      var databaseConnections = this.dbConnectionManager.GetDatabaseConnections(false).ToList();
      if (!databaseConnections.Any())
      {
        this.AddRootPathFoldersFrom(DefaultRootPath);
        return;
      }

      // Empty root paths become DefaultRootPath before Distinct. Example: connections with "",
      // null and D:\Race load only DefaultRootPath and D:\Race, each once.
      foreach (string rootPath in databaseConnections.Select(dbConnection =>
               {
                 var rp = dbConnection.RootPath;
                 if (string.IsNullOrEmpty(rp))
                 {
                   rp = DefaultRootPath;
                 }
                 return rp;
               }).Distinct())
      {
        this.AddRootPathFoldersFrom(rootPath);
      }
    }
  }
}
