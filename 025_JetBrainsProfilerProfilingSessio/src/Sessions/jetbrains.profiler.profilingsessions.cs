/*
 * Models recent profiler snapshots and connected profilee processes for display. RecentSnapshot
 * keeps snapshot metadata in properties and checks its index file on disk, and LiveRecentSnapshot
 * adds a lifetime, size and index-state properties, and a refresh signal. RecentSnapshotExt
 * derives export file names, presentable names, profiling-type labels and icons, mostly from the
 * configuration's argument and info types. ConnectionInfoAdapter wraps a profiled process's core
 * and keeps a summary string property in step when the runtime or command line is updated.
 * UIComponents simply pairs a launcher UI with a host UI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Common.Util;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Common.Util.Snapshot.Recent;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Configuration.Argument;
using JetBrains.Profiler.Configuration.Options;
using JetBrains.Profiler.Host;
using JetBrains.Profiler.Profile;
using JetBrains.Profiler.ProfilingSessions.Sessions;
using JetBrains.Profiler.ProfilingSessions.Util;
using JetBrains.Profiler.Snapshot.Storage;
using JetBrains.Profiler.UiExtensions;
using JetBrains.Profiler.Windows.Argument;
using JetBrains.Profiler.Windows.HostParameters;
using JetBrains.Profiler.Windows.Info;
using JetBrains.UI.Icons;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.Profiler.ProfilingSessions.Sessions
{
  /// <summary>
  /// Holds the launcher UI and host UI together. The constructor chains to this() so the struct is
  /// zero-initialised before its get-only auto-properties are assigned.
  /// </summary>
  public struct UIComponents
  {
    public UIComponents([NotNull] ILauncherUI launcherUI, [NotNull] IHostUI hostUI) : this()
    {
      this.LauncherUI = launcherUI;
      this.HostUI = hostUI;
    }

    [NotNull]
    public ILauncherUI LauncherUI
    {
      get;
    }

    [NotNull]
    public IHostUI HostUI
    {
      get;
    }
  }
}

namespace JetBrains.Profiler.ProfilingSessions.RecentSnapshots
{
  /// <summary>
  /// A recent snapshot tied to a lifetime. Its Size and index-file state properties are set from
  /// inside the assembly, and Refresh only forwards to the signal given at construction.
  /// </summary>
  public class LiveRecentSnapshot : RecentSnapshot, ILiveRecentSnapshot, IRecentSnapshot
  {
    readonly IDataSignalController myRefreshSignal;

    /// <summary>
    /// A null refreshSignal throws ArgumentNullException here, and the base constructor throws for
    /// a null readModules. lifetimeDef is stored without a check.
    /// </summary>
    internal LiveRecentSnapshot(LifetimeDefinition lifetimeDef, [NotNull] Func<IEnumerable<string>> readModules,
      [NotNull] IDataSignalController refreshSignal) : base(readModules)
    {
      LifetimeDef = lifetimeDef;
      myRefreshSignal = refreshSignal ?? throw new ArgumentNullException(nameof(refreshSignal));
    }

    internal LifetimeDefinition LifetimeDef { get; }

    /// <summary>
    /// Read from the stored definition on each access, so terminating that definition ends this
    /// lifetime.
    /// </summary>
    public Lifetime Lifetime
    {
      get
      {
        return this.LifetimeDef.Lifetime;
      }
    }

    public IProperty<long> Size
    {
      get;
      internal set;
    }

    public IProperty<bool> IsIndexFileExists
    {
      get;
      internal set;
    }

    public IProperty<bool> IsIndexFileInUse
    {
      get;
      internal set;
    }

    /// <summary>
    /// Does no recomputation itself. Any update of Size or the index-file properties depends on
    /// whoever is subscribed to the signal.
    /// </summary>
    internal void Refresh()
    {
      this.myRefreshSignal.Raise();
    }
  }
}

namespace JetBrains.Profiler.ProfilingSessions.RecentSnapshots
{
  /// <summary>
  /// Snapshot metadata exposed as properties. The module list is not stored but read through the
  /// supplied delegate each time it is needed.
  /// </summary>
  public class RecentSnapshot : IRecentSnapshot
  {
    /// <summary>
    /// Shared by all instances and used to log and swallow exceptions from the index-file checks.
    /// </summary>
    static ILogger ourLogger = Logger.GetLogger<RecentSnapshot>();
    readonly Func<IEnumerable<string>> myReadModules;

    internal RecentSnapshot([NotNull] Func<IEnumerable<string>> readModules)
    {
      this.myReadModules = readModules ?? throw new ArgumentNullException(nameof(readModules));
    }

    public string Id
    {
      get;
      set;
    }

    public IProperty<FileSystemPath> IndexFilePath
    {
      get;
      set;
    }

    public IProperty<string> Name
    {
      get;
      internal set;
    }

    public IProperty<bool> IsFavorite
    {
      get;
      internal set;
    }

    public IProperty<DateTime> LastAccessDate
    {
      get;
      internal set;
    }

    public IProperty<bool> ShowInList
    {
      get;
      internal set;
    }

    public IProperty<bool> ShouldBeRemoved
    {
      get;
      internal set;
    }

    public DateTime StartTimeUtc
    {
      get;
      internal set;
    }

    public DateTime EndTimeUtc
    {
      get;
      internal set;
    }

    public IProperty<bool> IsTemporary
    {
      get;
      set;
    }

    public string ProcessName
    {
      get;
      internal set;
    }

    public string CommandLine
    {
      get;
      internal set;
    }

    public ProfileConfiguration Configuration
    {
      get;
      internal set;
    }

    /// <summary>
    /// The delegate runs on every call, and the Select is deferred, so each path string is parsed
    /// only as the caller enumerates.
    /// </summary>
    public IEnumerable<FileSystemPath> EnumerateModules()
    {
      return this.myReadModules().Select((Func<string, FileSystemPath>) (a => FileSystemPath.Parse(a)));
    }

    /// <summary>
    /// Uses the current value of IndexFilePath, so the property object must already be assigned. A
    /// null path value yields 0.
    /// </summary>
    public long CalculateSize()
    {
      return RecentSnapshot.CalculateSize(this.IndexFilePath.Value);
    }

    /// <summary>
    /// Disk or path errors are caught and logged by CatchIgnore rather than thrown to the caller.
    /// </summary>
    public bool IndexFileExists()
    {
      return ourLogger.CatchIgnore<bool>((Func<bool>) (() => RecentSnapshot.IndexFileExists(this.IndexFilePath.Value)));
    }

    public bool IndexFileInUse()
    {
      // The result is wrapped in bool? so a null from CatchIgnore can be told apart from a real
      // false.
      bool? nullable = ourLogger.CatchIgnore<bool?>((Func<bool?>) (() => new bool?(RecentSnapshot.IndexFileInUse(this.IndexFilePath.Value))));
      // A null result counts as in use, so a failed check leaves the snapshot treated as locked.
      return !nullable.HasValue || nullable.GetValueOrDefault();
    }

    /// <summary>
    /// Sums the lengths of every file in the index file's directory whose name starts with the
    /// index file's name. For example, an index "s.dtp" also counts "s.dtp.0001". A null path gives
    /// 0 without touching the disk.
    /// </summary>
    internal static long CalculateSize(FileSystemPath filePath)
    {
      if (filePath == null)
        return 0;
      return filePath.Directory.GetChildFiles(filePath.Name + "*").Aggregate<FileSystemPath, long>(0L, (Func<long, FileSystemPath, long>) ((size, file) => size + file.GetFileLength()));
    }

    internal static bool IndexFileExists(FileSystemPath filePath)
    {
      return filePath.IsValidAndExistFile();
    }

    /// <summary>
    /// The index file must exist first. Then any file returned by SnapshotUtil.GetFiles being
    /// locked for write makes the whole snapshot in use, and Any stops at the first locked one.
    /// </summary>
    internal static bool IndexFileInUse(FileSystemPath filePath)
    {
      return filePath.IsValidAndExistFile() && SnapshotUtil.GetFiles(filePath).Any<FileSystemPath>(new Func<FileSystemPath, bool>(FilesEx.IsFileLockedForWrite));
    }
  }
}

namespace JetBrains.Profiler.ProfilingSessions.RecentSnapshots
{
  public static class RecentSnapshotExt
  {
    private const string UnitTestsPresentableName = "Unit Tests";

    /// <summary>
    /// Only the file name of each module path is compared, not its directory, and null paths are
    /// skipped. Intersect uses the default string comparer, so matching is ordinal and
    /// case-sensitive.
    /// </summary>
    public static bool ContainsModuleFrom(
      [NotNull] this IRecentSnapshot snapshotInfo,
      [NotNull] IReadOnlySet<string> moduleNames)
    {
      if (snapshotInfo == null)
        throw new ArgumentNullException(nameof (snapshotInfo));
      if (moduleNames == null)
        throw new ArgumentNullException(nameof (moduleNames));
      return ((IEnumerable<string>) moduleNames).Intersect<string>(Enumerable.Select<FileSystemPath, string>(CollectionUtil.WhereNotNull<FileSystemPath>(snapshotInfo.EnumerateModules()), (Func<FileSystemPath, string>) (p => p.Name))).Any<string>();
    }

    /// <summary>
    /// ProcessName must be non-null, but the base of the file name comes from the snapshot's Name
    /// property value.
    /// </summary>
    public static string CreateExportFileName([NotNull] this IRecentSnapshot snapshotInfo)
    {
      if (snapshotInfo == null)
        throw new ArgumentNullException(nameof (snapshotInfo));
      if (snapshotInfo.ProcessName == null)
        throw new ArgumentNullException("ProcessName");
      return RecentSnapshotExt.CreateExportFileName(snapshotInfo.Name.Value, snapshotInfo.StartTimeUtc);
    }

    /// <summary>
    /// This overload bases the file name on ProcessName itself.
    /// </summary>
    public static string CreateExportFileName(
      [NotNull] this RecentSnapshotInfo snapshotInfo)
    {
      if ((object) snapshotInfo == null)
        throw new ArgumentNullException(nameof (snapshotInfo));
      if (snapshotInfo.ProcessName == null)
        throw new ArgumentNullException("ProcessName");
      return RecentSnapshotExt.CreateExportFileName(snapshotInfo.ProcessName, snapshotInfo.StartTimeUtc);
    }

    /// <summary>
    /// Builds "&lt;process name without extension&gt; - [&lt;local start time&gt;]". An empty
    /// process name becomes "Snapshot". For example, "C:\x\Foo.exe" gives "Foo - [...]", and the
    /// whole string is then made file-name-safe by BuildValidFileName.
    /// </summary>
    private static string CreateExportFileName([NotNull] string processName, DateTime startTimeUtc)
    {
      if (processName == null)
        throw new ArgumentNullException(nameof (processName));
      string str = "Snapshot";
      // The UTC start time is converted to local time before formatting, so the name reflects the
      // machine's time zone.
      return ValidFilenameHelper.BuildValidFileName((!StringUtil.IsNullOrEmpty(processName) ? FileSystemPath.Parse(processName).NameWithoutExtension : str) + " - [" + RecentSnapshotExt.ToSnapshotNameFormat(startTimeUtc.ToLocalTime()) + "]");
    }

    private static string ToSnapshotNameFormat(this DateTime dateTime)
    {
      // Uses zero-padded fields, a 24-hour clock and dashes instead of colons so the result can
      // sit in a file name. For example, 9:05:03 becomes "09-05-03".
      return string.Format("{0:0000}-{1:00}-{2:00} {3:00}-{4:00}-{5:00}", (object) dateTime.Year, (object) dateTime.Month, (object) dateTime.Day, (object) dateTime.Hour, (object) dateTime.Minute, (object) dateTime.Second);
    }

    public static string GetPresentableName(
      [NotNull] this RecentSnapshotInfo snapshotInfo,
      [CanBeNull] ProfileConfiguration configuration)
    {
      return RecentSnapshotExt.GetPresentableName(snapshotInfo.ProcessName, configuration, snapshotInfo.CommandLine);
    }

    /// <summary>
    /// Fallbacks run in a fixed order. No configuration returns the raw process name, and a
    /// unit-test configuration returns "Unit Tests". An application found in the command line gives
    /// "name (app)". Otherwise the argument's name is appended in parentheses.
    /// </summary>
    public static string GetPresentableName(
      [NotNull] string processName,
      [CanBeNull] ProfileConfiguration configuration,
      [CanBeNull] string commandLine)
    {
      if (processName == null)
        throw new ArgumentNullException(nameof (processName));
      if (configuration == null)
        return processName;
      if (RecentSnapshotExt.IsUnitTest(configuration))
        return "Unit Tests";
      string name = FileSystemPath.TryParse(processName).Name;
      string nameWithoutExtension = FileSystemPath.TryParse(name).NameWithoutExtension;
      string applicationFromArguments = ProcessInfoHelpers.ExtractLaunchedApplicationFromArguments(nameWithoutExtension, commandLine ?? "");
      if (applicationFromArguments != null)
        return name + " (" + applicationFromArguments + ")";
      // The argument's name is dropped when it repeats the process file name with or without
      // extension. For example, "Foo.exe" with a standalone "Foo.exe" shows just "Foo.exe", while
      // a service named "Svc" shows "Foo.exe (Svc)".
      string presentableName = RecentSnapshotExt.GetPresentableName(configuration.Argument);
      if (name == presentableName || !StringUtil.IsNullOrEmpty(nameWithoutExtension) && nameWithoutExtension == presentableName)
        presentableName = (string) null;
      if (!StringUtil.IsNullOrEmpty(name))
      {
        if (!StringUtil.IsNullOrEmpty(presentableName))
          return name + " (" + presentableName + ")";
        return name;
      }
      // Here the file name is null or empty, so the result is either that empty name or the
      // argument's name alone.
      if (StringUtil.IsNullOrEmpty(presentableName))
        return name;
      if (!StringUtil.IsNullOrEmpty(name))
        return presentableName + " (" + name + ")";
      return presentableName;
    }

    /// <summary>
    /// Broken means the index file is missing while the directory returned by GetRootDir still
    /// exists. If that directory is gone too, the snapshot is not reported as broken.
    /// </summary>
    public static bool IsBroken(this IRecentSnapshot recentSnapshot)
    {
      return !recentSnapshot.IndexFilePath.Value.IsValidAndExistFile() && FileSystemPath.TryParse(recentSnapshot.IndexFilePath.Value.GetRootDir()).IsValidAndExistDirectory();
    }

    /// <summary>
    /// Maps each argument kind to a short label. The Everything kinds yield "", which makes the
    /// caller fall back to the process file name. An unlisted kind throws
    /// ArgumentOutOfRangeException out of GetPresentableName.
    /// </summary>
    private static string GetPresentableName(IArgument argument)
    {
      switch (argument)
      {
        case AttachArgument attachArgument:
          FileSystemPath fileSystemPath = FileSystemPath.Parse(attachArgument.DisplayName);
          // An empty parse result falls back to the raw display name.
          return !fileSystemPath.IsEmpty ? fileSystemPath.NameWithoutExtension : attachArgument.DisplayName;
        case MonoArgument monoArgument:
          return Path.GetFileName(monoArgument.FileName);
        case StandaloneArgument standaloneArgument:
          return Path.GetFileName(standaloneArgument.FileName);
        case UnityArgument unityArgument:
          return Path.GetFileName(unityArgument.FileName);
        case CoreClrArgument coreClrArgument:
          return Path.GetFileName(coreClrArgument.FileName);
        case WcfHostArgument wcfHostArgument:
          return Path.GetFileName(wcfHostArgument.LibraryPath);
        case WindowsServiceArgument windowsServiceArgument:
          return windowsServiceArgument.DisplayServiceName;
        case EverythingArgument _:
          return "";
        case EverythingTransparentArgument _:
          return "";
        case IISArgument _:
          return "IIS";
        case IISExpressArgument iisExpressArgument:
          // A URL launch shows the site, and other launch types show the application path's file
          // name.
          if (iisExpressArgument.LaunchType != IISExpressLaunchType.Url)
            return Path.GetFileName(iisExpressArgument.ApplicationPath);
          return iisExpressArgument.Site;
        case MetroArgument metroArgument:
          return metroArgument.DisplayName;
        case SilverlightArgument _:
          return "Silverlight";
        case NettraceArgument nettraceArgument:
          return FileSystemPath.Parse(nettraceArgument.SourceFile).Name;
        default:
          throw new ArgumentOutOfRangeException(nameof (argument));
      }
    }

    /// <summary>
    /// True only when HostOptions exists and its ReprofileDisableReason equals UnitTest. A missing
    /// HostOptions gives a null reason and therefore false.
    /// </summary>
    private static bool IsUnitTest([CanBeNull] ProfileConfiguration configuration)
    {
      if (configuration == null)
        return false;
      ReprofileDisableReason? reason = configuration.HostOptions?.ReprofileDisableReason;
      ReprofileDisableReason disableReason = ReprofileDisableReason.UnitTest;
      return reason.GetValueOrDefault() == disableReason & reason.HasValue;
    }

    /// <summary>
    /// Returns null when there is no configuration, when the info is neither timeline nor
    /// performance, or when the measure type is none of the three listed.
    /// </summary>
    public static string GetProfilingTypeString(this IRecentSnapshot snapshot)
    {
      if (snapshot.Configuration == null)
        return (string) null;
      switch (snapshot.Configuration.Info)
      {
        case TimelineInfo _:
          return "Timeline";
        case PerformanceInfo performanceInfo:
          switch (performanceInfo.MeasureType)
          {
            case MeasureType.Sampling:
              return "Sampling";
            case MeasureType.Tracing:
              return "Tracing";
            case MeasureType.LineByLine:
              return "Line-by-line";
          }
          break;
      }
      return (string) null;
    }

    public static IconId GetSmallAppTypeIcon(this IRecentSnapshot snapshot)
    {
      return RecentSnapshotExt.GetSmallAppTypeIcon(snapshot.Configuration);
    }

    /// <summary>
    /// A null configuration gives a null icon, but an argument kind not listed here throws. The
    /// icon also depends on whether the host parameters are RemoteHostParameters.
    /// </summary>
    public static IconId GetSmallAppTypeIcon(
      this ProfileConfiguration profileConfiguration)
    {
      if (profileConfiguration == null)
        return (IconId) null;
      ApplicationKind type;
      switch (profileConfiguration.Argument)
      {
        case AttachArgument _:
        case EverythingArgument _:
        case EverythingTransparentArgument _:
        case SilverlightArgument _:
        case StandaloneArgument _:
        case NettraceArgument _:
          type = ApplicationKind.StandaloneApp;
          break;
        case CoreClrArgument _:
          type = ApplicationKind.CoreClr;
          break;
        case IISArgument _:
          type = ApplicationKind.IISServer;
          break;
        case IISExpressArgument _:
          type = ApplicationKind.IISExpressApp;
          break;
        case MetroArgument _:
          type = ApplicationKind.MetroApp;
          break;
        case MonoArgument _:
          type = ApplicationKind.Mono;
          break;
        case UnityArgument _:
          type = ApplicationKind.Unity;
          break;
        case WcfHostArgument _:
          type = ApplicationKind.WcfLibrary;
          break;
        case WindowsServiceArgument _:
          type = ApplicationKind.WindowsService;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
      return ApplicationKindHelper.GetSmallIcon(type, profileConfiguration.HostParameters is RemoteHostParameters);
    }

    public static bool IsTimeline(this IRecentSnapshot snapshot)
    {
      // The null-conditional makes a snapshot without a configuration report false.
      return snapshot.Configuration?.Info is TimelineInfo;
    }
  }
}

namespace JetBrains.Profiler.ProfilingSessions.Core
{
  /// <summary>
  /// Wraps a profiled process's core. User, pid and command line are read live from the core's
  /// ProfileeProcessInfo, while FullProcessName and ProcessName are parsed once, in the
  /// constructor, from its Executable.
  /// </summary>
  public class ConnectionInfoAdapter : IEquatable<ConnectionInfoAdapter>
  {
    public IMeasureCoreHostProfile Core { get; }

    private ProfileeProcessInfo Info => this.Core.ProfileeProcessInfo;

    public string FullProcessName { get; }

    public string ProcessName { get; }

    public string User => this.Info.UserName;

    public string ProfilerGuid
    {
      get
      {
        var guid = Core.CoreIdentity.CoreGuid;
        return guid.ToString();
      }
    }

    public string CommandLine => this.Info.CommandLine;

    public int PId => this.Info.ProcessId;

    /// <summary>
    /// Holds "&lt;architecture&gt; | &lt;runtime&gt; | pid=&lt;id&gt;". It is recomputed only by
    /// UpdateRuntime and UpdateCommandLine, and it is created with an eternal lifetime, so it is
    /// never terminated.
    /// </summary>
    public IProperty<string> Props { get; }

    public ConnectionInfoAdapter(IMeasureCoreHostProfile core)
    {
      this.Core = core;
      this.Props = (IProperty<string>) new Property<string>(Lifetime.Eternal, "Props", this.GetProps());
      FileSystemPath fileSystemPath = FileSystemPath.Parse(core.ProfileeProcessInfo.Executable);
      this.FullProcessName = fileSystemPath.FullPath;
      this.ProcessName = fileSystemPath.Name;
    }

    private static string NamesConvertor([NotNull] RuntimeInfo source)
    {
      if (source == null)
        throw new ArgumentNullException(nameof (source));
      string str = ConnectionInfoAdapter.NamesConvertor(source.Type);
      return !(source.Version == new Version(0, 0, 0, 0)) ? str + " v" + source.Version?.ToString() : str;
    }

    /// <summary>
    /// Runtime types other than the five listed throw ArgumentOutOfRangeException, which would also
    /// fail construction through GetProps.
    /// </summary>
    private static string NamesConvertor(RuntimeType source)
    {
      switch (source)
      {
        case RuntimeType.Native:
          return "Native";
        case RuntimeType.CLR:
          return "CLR";
        case RuntimeType.CoreCLR:
          return "CoreCLR";
        case RuntimeType.Silverlight:
          return "Silverlight";
        case RuntimeType.Mono:
          return "Mono";
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    private string GetProps()
    {
      return string.Concat(new string[5]
      {
        this.Info.Architecture.ToPresentableString(),
        " | ",
        ConnectionInfoAdapter.NamesConvertor(this.Info.Runtime),
        " | pid=",
        this.Info.ProcessId.ToString()
      });
    }

    /// <summary>
    /// Writes into the core's shared ProfileeProcessInfo, so other holders of that object see the
    /// change. It then pushes the rebuilt summary so subscribers to Props are notified.
    /// </summary>
    public void UpdateRuntime(RuntimeInfo runtime)
    {
      this.Info.Runtime = runtime;
      this.Props.SetValue(this.GetProps());
    }

    /// <summary>
    /// The command line is not part of the summary, but Props is reset after it is stored all the
    /// same.
    /// </summary>
    public void UpdateCommandLine(string commandLine)
    {
      this.Info.CommandLine = commandLine;
      this.Props.SetValue(this.GetProps());
    }

    /// <summary>
    /// Compares only pid and process file name, so two adapters wrapping different cores are equal
    /// when both match.
    /// </summary>
    public bool Equals(ConnectionInfoAdapter other)
    {
      return other != null && this.PId == other.PId && this.ProcessName == other.ProcessName;
    }

    /// <summary>
    /// Gives the name and summary on the first line and the command line on the second.
    /// </summary>
    public override string ToString()
    {
      return this.ProcessName + "|" + this.Props.Value + "\n" + this.CommandLine;
    }
  }
}
