/*
 * Shows the state of a watched process in a window and turns user or remote requests into actions
 * on that process. OnOtherProcessStateChanged stores the latest IOtherProcess, refreshes the
 * texts, and sets the Can* flags and visibility for the reported state. Each Can* setter
 * re-evaluates its Command, and the other setters raise PropertyChanged for bindings. In the
 * Faulted state, when a crash report directory exists, a background thread writes a report zip and
 * prunes older ones, and both restart paths join that thread first. SetView must be called before
 * any action that asks the user something, because the kill confirmation and the save path both
 * come from the view.
 */
using ZenteRix.Diagnostics;
using ZenteRix.WatchdogHost.Services;
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Generic;
using NLog;
using System.IO;
using System.Linq;
using ZenteRix.Diagnostics.Tracer;
using System.Threading;

namespace ZenteRix.WatchdogHost
{
	internal sealed class MainWindowViewModel : IMainWindowViewModel, INotifyPropertyChanged
	{
		/// <summary>
		/// The prefix and extension name generated report files, and AutoSaveCrashReport uses them
		/// again to find old reports to prune.
		/// </summary>
		const string CrashReportFileNamePrefix = "CrashReport";
		const string CrashReportFileExtension = "zip";
		const string CrashReportFileFilter = "Zip file (*.zip)|*.zip|All files (*.*)|*.*";

		bool canGcCollect;
		bool canIgnore;
		bool canKill;
		bool canRestart;
		bool canSaveReport;
		/// <summary>
		/// This is set only while an automatic crash report is being written, and the thread clears
		/// it itself when it finishes. Restart joins it so the process is not relaunched while the
		/// report is still being written.
		/// </summary>
		Thread crashReportThread;
		string errorMessage;
		string hostName;
		string ignoreText;
		bool isRedWarningVisible;
		bool isVisible;
		bool isYellowWarningVisible;
		string killText;
		/// <summary>
		/// This holds the last non-null process passed to OnOtherProcessStateChanged, and a null
		/// argument keeps the previous one. Every action handler dereferences it.
		/// </summary>
		IOtherProcess processInfo;
		string restartText;
		private IMainWindowView view;

		public MainWindowViewModel()
		{
			// CanExecute for each command reads the matching Can* flag, and the Can* setters call
			// FireExecuteChanged so the UI queries it again. The Save Report button always
			// includes a crash dump.
			IgnoreCommand = new Command(() => OnIgnore(), () => CanIgnore);
			KillCommand = new Command(() => OnKill(), () => CanKill);
			RestartCommand = new Command(() => OnRestart(), () => CanRestart);
			SaveReportCommand = new Command(() => OnSaveReport(true), () => CanSaveReport);
			GcCollectCommand = new Command(() => OnGcCollect(), () => CanGcCollect);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public bool AutoExit { get; set; }

		public bool CanGcCollect
		{
			get { return canGcCollect; }
			set
			{
				// Returning early on an equal value keeps the command from firing a change
				// notification that has no effect.
				if (canGcCollect == value) return;
				canGcCollect = value;
				GcCollectCommand.FireExecuteChanged();
			}
		}

		public bool CanIgnore
		{
			get { return canIgnore; }
			set
			{
				if (canIgnore == value) return;
				canIgnore = value;
				IgnoreCommand.FireExecuteChanged();
			}
		}

		public bool CanKill
		{
			get { return canKill; }
			set
			{
				if (canKill == value) return;
				canKill = value;
				KillCommand.FireExecuteChanged();
			}
		}

		public bool CanRestart
		{
			get { return canRestart; }
			set
			{
				if (canRestart == value) return;
				canRestart = value;
				RestartCommand.FireExecuteChanged();
			}
		}

		public bool CanSaveReport
		{
			get { return canSaveReport; }
			set
			{
				if (canSaveReport == value) return;
				canSaveReport = value;
				SaveReportCommand.FireExecuteChanged();
			}
		}

		public string ErrorMessage
		{
			get { return errorMessage; }
			set
			{
				if (errorMessage == value) return;
				errorMessage = value;
				FirePropertyChanged();
			}
		}

		public Command GcCollectCommand { get; }

		public string HostName
		{
			get { return hostName; }
			set
			{
				if (hostName == value) return;
				hostName = value;
				FirePropertyChanged();
			}
		}

		public Command IgnoreCommand { get; }

		public string IgnoreText
		{
			get { return ignoreText; }
			set
			{
				if (ignoreText == value) return;
				ignoreText = value;
				FirePropertyChanged();
			}
		}

		public bool IsRedWarningVisible
		{
			get { return isRedWarningVisible; }
			set
			{
				if (isRedWarningVisible == value) return;
				isRedWarningVisible = value;
				FirePropertyChanged();
			}
		}

		public bool IsVisible
		{
			get { return isVisible; }
			set
			{
				if (isVisible == value) return;
				isVisible = value;
				FirePropertyChanged();
			}
		}

		public bool IsYellowWarningVisible
		{
			get { return isYellowWarningVisible; }
			set
			{
				if (isYellowWarningVisible == value) return;
				isYellowWarningVisible = value;
				FirePropertyChanged();
			}
		}

		public Command KillCommand { get; }

		public string KillText
		{
			get { return killText; }
			set
			{
				if (killText == value) return;
				killText = value;
				FirePropertyChanged();
			}
		}

		/// <summary>
		/// This changes only when a non-null process is passed in, so it stays at its default until
		/// the first real notification.
		/// </summary>
		public OtherProcessState OtherProcessState { get; private set; }

		public Command RestartCommand { get; }

		public string RestartText
		{
			get { return restartText; }
			set
			{
				if (restartText == value) return;
				restartText = value;
				FirePropertyChanged();
			}
		}

		public Command SaveReportCommand { get; }

		/// <summary>
		/// This entry point is still guarded, because OnGcCollect checks CanGcCollect itself.
		/// </summary>
		public void OnGcCollectOtherProcess()
		{
			OnGcCollect();
		}

		/// <summary>
		/// Unlike OnKill, this does not ask the user for confirmation and does not hide the window.
		/// </summary>
		public void OnKillOtherProcess()
		{
			if (!CanKill) return;
			processInfo.KillOtherProcess();
		}

		public void OnOtherProcessStateChanged(IOtherProcess processInfo)
		{
			// A null argument still recomputes every flag, using the stored process and the stored
			// state.
			if (processInfo != null)
			{
				this.processInfo = processInfo;
				HostName = this.processInfo.HostName;
				OtherProcessState = this.processInfo.State;

				IgnoreText = string.Format(Properties.Resources.IgnoreText, HostName);
				KillText = string.Format(Properties.Resources.KillText, HostName);
				RestartText = string.Format(Properties.Resources.RestartText, HostName);
			}

			// Save and Restart become available as soon as any process has been seen, in any
			// state. The Faulted branch and the default branch may override CanSaveReport.
			CanSaveReport = this.processInfo != null;
			CanRestart = this.processInfo != null;
			switch (OtherProcessState)
			{
				case OtherProcessState.Running:
					CanKill = true;
					CanIgnore = false;
					CanGcCollect = true;
					ErrorMessage = string.Format(Properties.Resources.RunningStatusMessage, HostName);
					IsRedWarningVisible = false;
					IsYellowWarningVisible = true;
					// With AutoExit set, the window hides whenever the process reports Running.
					if (AutoExit)
						IsVisible = false;
					break;

				case OtherProcessState.Terminated:
					CanKill = false;
					CanIgnore = false;
					CanGcCollect = false;
					ErrorMessage = string.Format(Properties.Resources.ExitedMessage, HostName);
					IsRedWarningVisible = false;
					IsYellowWarningVisible = true;
					break;

				case OtherProcessState.Faulted:
					CanKill = false;
					CanIgnore = false;
					CanGcCollect = false;
					IsRedWarningVisible = true;
					IsYellowWarningVisible = false;
					IsVisible = true;
					// Here processInfo is the parameter, not the field. If the crash report
					// directory exists, the report is saved there automatically and manual saving
					// is turned off. If the directory is missing or the path is null,
					// Directory.Exists returns false and the user can save manually instead.
					CanSaveReport = !Directory.Exists(processInfo?.CrashReportDirectory);
					if (!CanSaveReport)
					{
						// The path is built here so that the message shows the same file the
						// background thread writes.
						var fileName = Watchdog.GenerateFileName(CrashReportFileNamePrefix, CrashReportFileExtension);
						var crashReportFilePath = Path.Combine(processInfo.CrashReportDirectory, fileName);
						ErrorMessage = string.Format(Properties.Resources.FaultedWithAutomaticsCrashReportMessage, HostName, crashReportFilePath);
						// Saving a report includes a crash dump and a zip, so it runs off the
						// calling thread, and this method returns at once.
						crashReportThread = new Thread(() =>
						{
							AutoSaveCrashReport(processInfo.CrashReportDirectory, crashReportFilePath,
								processInfo.CrashReportLimit);
							crashReportThread = null;
						});
						crashReportThread.Start();
					}
					else
						ErrorMessage = string.Format(Properties.Resources.FaultedMessage, HostName);
					break;

				case OtherProcessState.Frozen:
					CanKill = true;
					CanIgnore = true;
					CanGcCollect = false;
					ErrorMessage = string.Format(Properties.Resources.FrozenErrorMessage, HostName);
					IsRedWarningVisible = false;
					IsYellowWarningVisible = true;
					IsVisible = true;
					break;

				// Any other state hides the window and disables every action except Restart, which
				// keeps the value set above.
				default:
					CanKill = false;
					CanIgnore = false;
					CanSaveReport = false;
					CanGcCollect = false;
					IsRedWarningVisible = false;
					IsYellowWarningVisible = false;
					IsVisible = false;
					break;
			}

			Watchdog.Logger.Log(LogLevel.Info, $"{nameof(OnOtherProcessStateChanged)}: {nameof(OtherProcessState)}={OtherProcessState}");
		}

		public void OnRestartOtherProcess()
		{
			// Joining first means the process is not killed or relaunched while the automatic
			// report is still reading its files. OnKillOtherProcess kills the process only if
			// CanKill is true.
			if (!CanRestart) return;

			Watchdog.Logger.Log(LogLevel.Info, "OnRestartOtherProcess: waiting for crash report to complete...");
			crashReportThread?.Join();
			Watchdog.Logger.Log(LogLevel.Info, "OnRestartOtherProcess: ...completed, restarting process...");

			OnKillOtherProcess();
			processInfo.RestartOtherProcess();
		}

		/// <summary>
		/// This returns false without writing anything when saving is disabled. Otherwise it
		/// returns the result of Watchdog.SaveReport.
		/// </summary>
		public bool OnSaveReport(string reportZipPath, bool includeCrashDump, bool forceOverwrite)
		{
			if (!CanSaveReport) return false;

			Watchdog.Logger.Log(LogLevel.Info, $"{nameof(OnSaveReport)}: {nameof(reportZipPath)}={reportZipPath}, {nameof(includeCrashDump)}={includeCrashDump}, {nameof(forceOverwrite)}={forceOverwrite}");
			return SaveReport(reportZipPath, includeCrashDump, forceOverwrite);
		}

		/// <summary>
		/// The view supplies the path, with a generated default name. A null or empty result, as
		/// from a cancelled dialog, saves nothing. Overwrite is forced because the user chose the
		/// path.
		/// </summary>
		public void OnSaveReport(bool includeCrashDump)
		{
			var defaultFileName = Watchdog.GenerateFileName(CrashReportFileNamePrefix, CrashReportFileExtension);
			var reportZipPath = view.GetPath(defaultFileName, CrashReportFileFilter);
			if (!string.IsNullOrEmpty(reportZipPath))
				OnSaveReport(reportZipPath, includeCrashDump, forceOverwrite: true);
		}

		public void SetView(IMainWindowView view)
		{
			this.view = view;
		}

		/// <summary>
		/// This writes the report, then keeps only the newest `limit` files whose names start with
		/// the prefix and end with "zip". Each older file is deleted together with a directory of
		/// the same name minus the extension. For example, with a limit of 3 and 5 matching files,
		/// the list is sorted newest first, 3 are skipped, and the 2 oldest are deleted. A file
		/// named CrashReportA.zip loses 4 characters, giving the directory CrashReportA.
		/// </summary>
		private void AutoSaveCrashReport(string directory, string crashReportFilePath, int limit)
		{
			Watchdog.Logger.Log(LogLevel.Info, $"{nameof(AutoSaveCrashReport)}: {nameof(directory)}={directory}, {nameof(crashReportFilePath)}={crashReportFilePath}, {nameof(limit)}={limit}");
			SaveReport(crashReportFilePath, includeCrashDump: true, forceOverwrite: true);

			var di = new DirectoryInfo(directory);
			List<FileInfo> containerInfos = di.GetFiles()
				.Where(f => f.Name.StartsWith(CrashReportFileNamePrefix, StringComparison.Ordinal) && f.Name.EndsWith(CrashReportFileExtension, StringComparison.Ordinal))
				.ToList();
			// When the count is at or below the limit, nothing is deleted. A limit of zero removes
			// every match, including the report just written.
			if (containerInfos.Count <= limit)
				return;

			List<FileInfo> deadFileInfos = containerInfos.OrderByDescending(f => f.LastWriteTime)
				.Skip(limit)
				.ToList();
			foreach (var deadFileInfo in deadFileInfos)
			{
				var deadDirectory = Path.Combine(directory, deadFileInfo.Name.Substring(
					0, deadFileInfo.Name.Length - (CrashReportFileExtension.Length + 1)));

				if (Directory.Exists(deadDirectory))
					Directory.Delete(deadDirectory, true);

				File.Delete(deadFileInfo.FullName);
			}
		}

		/// <summary>
		/// CallerMemberName fills in the name of the calling property setter, so the setters pass
		/// no argument.
		/// </summary>
		private void FirePropertyChanged([CallerMemberName] string propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Both Kill and Restart ask for this confirmation, and KillText serves as the text of the
		/// action.
		/// </summary>
		private bool IsPermissionToKill()
		{
			return view.RequestUserConfirmation(Properties.Resources.KillConfirmationMessageText, KillText);
		}

		private void OnGcCollect()
		{
			if (!CanGcCollect) return;

			Watchdog.Logger.Log(LogLevel.Info, nameof(OnGcCollect));
			processInfo.GcCollect();
		}

		/// <summary>
		/// Ignore only hides the window and disables itself, and the process is left untouched. A
		/// later Frozen notification shows the window and enables Ignore again.
		/// </summary>
		private void OnIgnore()
		{
			IsVisible = false;
			CanIgnore = false;

			Watchdog.Logger.Log(LogLevel.Info, nameof(OnIgnore));
		}

		/// <summary>
		/// There is no CanKill check here, because the command's CanExecute guards this handler.
		/// </summary>
		private void OnKill()
		{
			if (!IsPermissionToKill())
			{
				Watchdog.Logger.Log(LogLevel.Info, $"{nameof(OnKill)}: No permission to Kill");
				return;
			}

			Watchdog.Logger.Log(LogLevel.Info, nameof(OnKill));
			processInfo.KillOtherProcess();
			IsVisible = false;
		}

		private void OnRestart()
		{
			// Only a process that is still alive needs killing, and that requires confirmation. If
			// the user declines, nothing happens. Terminated and Faulted processes are restarted
			// directly.
			if (OtherProcessState == OtherProcessState.Running ||
				OtherProcessState == OtherProcessState.Frozen)
			{
				if (!IsPermissionToKill())
				{
					Watchdog.Logger.Log(LogLevel.Info, $"{nameof(OnRestart)}: No permission to Restart");
					return;
				}

				processInfo.KillOtherProcess();
			}

			Watchdog.Logger.Log(LogLevel.Info, $"{nameof(OnRestart)}: waiting for crash report to complete...");
			crashReportThread?.Join();
			Watchdog.Logger.Log(LogLevel.Info, $"{nameof(OnRestart)}: ...completed, restarting process...");

			processInfo.RestartOtherProcess();
			IsVisible = false;
		}

		/// <summary>
		/// The dump paths are changed on the shared process object only for the duration of this
		/// call, and the finally block restores them even if saving throws. With a dump, a new
		/// minidump is written to the temp directory only if no dump exists yet, the process is
		/// Running or Frozen, and Process is not null. In that case the WER directory is blanked so
		/// only the fresh dump is packed. Without a dump, both paths are blanked. A null EndTime
		/// falls back to the current time.
		/// </summary>
		private bool SaveReport(string reportZipPath, bool includeCrashDump, bool forceOverwrite)
		{
			var oldCrashDumpPath = processInfo.CrashDumpPath;
			var oldWerDumpsDirectory = processInfo.WerDumpsDirectory;
			try
			{
				if (includeCrashDump)
				{
					if (string.IsNullOrEmpty(processInfo.CrashDumpPath) &&
						(OtherProcessState == OtherProcessState.Frozen || OtherProcessState == OtherProcessState.Running) &&
						processInfo.Process != null)
					{
						var directory = Path.GetTempPath();
						processInfo.CrashDumpPath = Watchdog.GenerateDumpFile(processInfo.Process, directory, fullDump: false);
						processInfo.WerDumpsDirectory = string.Empty;
					}
				}
				else
				{
					processInfo.CrashDumpPath = string.Empty;
					processInfo.WerDumpsDirectory = string.Empty;
				}

				return Watchdog.SaveReport(reportZipPath, forceOverwrite,
					processInfo.EndTime ?? DateTime.Now, processInfo.CrashDumpPath, processInfo.WerDumpsDirectory,
					processInfo.LogsDirectory, processInfo.RecorderLogsDirectory,
					processInfo.GenerateReport());
			}
			finally
			{
				processInfo.CrashDumpPath = oldCrashDumpPath;
				processInfo.WerDumpsDirectory = oldWerDumpsDirectory;
			}
		}
	}
}
