/*
 * Keeps a media player in step with a session's current data point and exposes playback, speed,
 * lock and timeline state for binding. Session changes enter through DataPointChanged and pass
 * through a sampled subject that seeks the player on the task pool. Player time changes enter
 * through HandleVideoTimeChangeChanged and go out as OnVideoPositionChange in nanoseconds, shifted
 * by VideoOffset. The two ignore flags stop each direction from echoing back through the other.
 * VideoPlayer must be assigned before most commands run, because assigning it wires the player's
 * events and loads VideoFile.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Status;
using ZenteRix.Plugins.VideoDisplay.Helpers;
using ZenteRix.Plugins.VideoDisplay.Interfaces;
using ZenteRix.Plugins.VideoDisplay.Model;
using ZenteRix.Plugins.VideoDisplay.Properties;
using ZenteRix.Plugins.VideoDisplay.Signals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Input;

namespace ZenteRix.Plugins.VideoDisplay.ViewModel
{
    /// <summary>
    /// Acts as one player panel; LockMode decides whether it follows the session (Locked), drives
    /// it (LockedPrimary) or ignores it (Unlocked).
    /// </summary>
    internal sealed class VideoPlayerViewModel : BindableBase, IVideoPlayerViewModel, IDisposable, IFileDragDropTarget
    {
        /// <summary>
        /// Filter in the standard open-file dialog format of alternating label and pattern, passed
        /// to ShowOpenMultiFileDialog.
        /// </summary>
        private const string SupportedFileFormats = "Mpeg4 (*.mp4)|*.mp4|Mpeg (*.mpg)|*.mpg|AVI (*.avi)|*.avi|All files (*.*)|*.*";
        /// <summary>
        /// Converts between the player's millisecond times and the session's nanosecond times, e.g.
        /// 1500 ms becomes 1,500,000,000 ns.
        /// </summary>
        private const long MillisecondsToNanoseconds = 1000000;
        /// <summary>
        /// Step used at or above normal speed, e.g. fast forward from 1.0 gives 1.25.
        /// </summary>
        private const float VideoForwardSpeedStep = 0.25f;
        /// <summary>
        /// Step used below normal speed and when slowing down from 1.0, e.g. 1.0 becomes 0.9.
        /// </summary>
        private const float VideoBackwardSpeedStep = 0.10f;
        /// <summary>
        /// CurrentSpeed forwards only values from 0 to 10 inclusive to the player; values outside
        /// that range are still stored in the field.
        /// </summary>
        private const float MinimumVideoSpeed = 0;
        private const float MaximumVideoSpeed = 10;
        /// <summary>
        /// Sample periods in milliseconds for the four subjects set up in the constructor.
        /// </summary>
        private const int UiUpdateInterval = 150;
        private const string TimeSpanToTimeStringFormat = @"hh\:mm\:ss\.fff";
        private const int SessionToVideoUpdateInterval = 500;
        private const int VideoToSessionUpdateInterval = 100;
        private const int VideoTimelineUpdateInterval = 200;

        private readonly IContextMenuManager contextMenuManager;
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        private readonly IEnumerable<IContextMenuItemViewModel> displayContextMenuItems;
        private readonly IFileSystemProvider fileSystemProvider;
        private readonly ILogger logger;
        private readonly ISignalBus signalBus;
        private readonly VideoPlayerSetting videoPlayerSetting;
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Carries session data points to the player seek pipeline.
        /// </summary>
        private readonly Subject<ICompositeSessionController> sessionDataPointChangedSubject = new Subject<ICompositeSessionController>();
        /// <summary>
        /// Carries player timestamps to the dispatcher-side timeline display update.
        /// </summary>
        private readonly Subject<long> uiUpdateSubject = new Subject<long>();
        /// <summary>
        /// Carries player timestamps that this primary player reports to the session.
        /// </summary>
        private readonly Subject<long> videoPositionChangedNotificationSubject = new Subject<long>();
        /// <summary>
        /// Carries timeline values set through TimelineValue to the player seek pipeline.
        /// </summary>
        private readonly Subject<long> videoTimelineChangedSubject = new Subject<long>();
        private float currentSpeed;
        private bool disposed;
        /// <summary>
        /// Set when this player has just reported its time, so the session's echo of that time is
        /// skipped once.
        /// </summary>
        private bool ignoreNextDataPointChanged;
        /// <summary>
        /// Set when a session change is about to seek the player, so the player's resulting time
        /// change is not reported back.
        /// </summary>
        private bool ignoreNextVideoTimeChanged;
        private bool isFileLoaded;
        private bool isSelectingVideoOffset;
        private bool isSpeedVisible;
        private LockMode lockMode;
        private bool mute;
        private bool optionsPanelVisible;
        private long timelineMaximum;
        private string timelinePosition;
        private long timelineValue;
        private string videoFile;
        private string videoLength;
        /// <summary>
        /// Offset in milliseconds between session time and video time; it is subtracted when
        /// seeking from the session and added when reporting to it.
        /// </summary>
        private long videoOffset;
        private IMediaPlayer videoPlayer;

        public event EventHandler OnClose;

        public event EventHandler<VideoFilesEventArgs> OnDropFiles;

        public event EventHandler<long> OnVideoPositionChange;

        public VideoPlayerViewModel(IDispatcherSchedulerProvider dispatcherSchedulerProvider, IDialogProvider dialogProvider,
            ISessionService sessionService, ISignalBus signalBus, ILogger logger, IFileSystemProvider fileSystemProvider,
            ISchedulerProvider schedulerProvider, IContextMenuManager contextMenuManager, IEnumerable<IContextMenuItemViewModel> contextMenuItems,
            VideoPlayerSetting videoPlayerSetting)
        {
            this.dialogProvider = dialogProvider;
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.signalBus = signalBus;
            this.logger = logger;
            this.fileSystemProvider = fileSystemProvider;
            this.contextMenuManager = contextMenuManager;
            this.displayContextMenuItems = contextMenuItems;
            this.videoPlayerSetting = videoPlayerSetting;

            // Lets a VideoPlayerLocked signal from another view model demote this one when it is
            // primary.
            this.signalBus.Subscribe<VideoPlayerLocked>(OnVideoPlayerLocked);

            PlayCommand = new DelegateCommand(PlayVideo);
            PauseCommand = new DelegateCommand(PauseVideo);
            StopCommand = new DelegateCommand(StopVideo);
            SettingsCommand = new DelegateCommand(ToggleSettings);
            NextFrameCommand = new DelegateCommand(GoToNextFrame);
            PrevFrameCommand = new DelegateCommand(GoToPrevFrame);
            FastForwardCommand = new DelegateCommand(GoFastForward);
            BackForwardCommand = new DelegateCommand(GoBackForward);
            SelectVideoCommand = new DelegateCommand(SelectVideoFile);
            NormalSpeedCommand = new DelegateCommand(SetNormalSpeed);
            ToggleLockedCommand = new DelegateCommand(ToggleLocked);
            ToggleMuteCommand = new DelegateCommand(ToggleMute);
            BackOneSecCommand = new DelegateCommand(BackOneSec);
            NextOneSecCommand = new DelegateCommand(NextOneSec);
            ToggleSelectVideoOffsetCommand = new DelegateCommand(() => IsSelectingVideoOffset = !isSelectingVideoOffset);
            RemoveVideoPlayerMenuCommand = new DelegateCommand(CloseVideo);

            // Sample emits only the latest data point every 500 ms, so rapid session scrubbing
            // seeks the player once per period to the most recent point.
            disposables.Add(sessionDataPointChangedSubject
                .Sample(TimeSpan.FromMilliseconds(SessionToVideoUpdateInterval), schedulerProvider.Default)
                .ObserveOn(schedulerProvider.TaskPool)
                .Subscribe(UpdateVideoPositionFromSessionPosition));

            // Timeline display refreshes run on the dispatcher because they raise property change
            // notifications for the view.
            disposables.Add(uiUpdateSubject
                .Sample(TimeSpan.FromMilliseconds(UiUpdateInterval), schedulerProvider.Default)
                .ObserveOn(this.dispatcherSchedulerProvider.Dispatcher)
                .Subscribe(UpdateVideoPosition));

            // Reported position is (video ms + offset) in nanoseconds, e.g. 2000 ms with offset
            // 500 gives 2,500,000,000.
            disposables.Add(videoPositionChangedNotificationSubject
                .Sample(TimeSpan.FromMilliseconds(VideoToSessionUpdateInterval), schedulerProvider.Default)
                .ObserveOn(schedulerProvider.TaskPool)
                .Subscribe(x => OnVideoPositionChange?.Invoke(this, (x + videoOffset) * MillisecondsToNanoseconds)));

            // Seeks the player and stores the value in the settings; it uses videoPlayer directly,
            // so TimelineValue must not be set before a player is assigned.
            disposables.Add(videoTimelineChangedSubject
                .Sample(TimeSpan.FromMilliseconds(VideoTimelineUpdateInterval), schedulerProvider.Default)
                .ObserveOn(schedulerProvider.TaskPool)
                .Subscribe(x =>
                {
                    videoPlayer.PositionTime = x;
                    this.videoPlayerSetting.TimelineValue = x;
                }));
        }

        public DelegateCommand BackForwardCommand { get; }

        public ICommand BackOneSecCommand { get; }

        /// <summary>
        /// Builds a new list on each read through GetContextMenuItems.
        /// </summary>
        public IEnumerable<IContextMenuItemViewModel> ContextMenuItems => GetContextMenuItems();

        public float CurrentSpeed
        {
            get => currentSpeed;
            // The range check keeps speeds below 0 or above 10 from reaching the player.
            set =>
                SetProperty(ref currentSpeed, value,
                    () =>
                    {
                        if ((currentSpeed >= MinimumVideoSpeed) && (currentSpeed <= MaximumVideoSpeed))
                        {
                            videoPlayer.SetSpeed(currentSpeed);
                        }
                    });
        }

        public DelegateCommand FastForwardCommand { get; }

        public bool IsDraggingTimeline { get; set; }

        public bool IsFileLoaded
        {
            get => isFileLoaded;
            // Showing the options panel when no file is loaded leaves the file selection controls
            // in view.
            set =>
                SetProperty(ref isFileLoaded, value,
                    () =>
                    {
                        if (!isFileLoaded)
                        {
                            OptionsPanelVisible = true;
                        }
                    });
        }

        /// <summary>
        /// IsPaused and IsPlaying are computed from the player, so VideoPlayerOnStateChange and
        /// PauseVideo raise their change notifications by hand.
        /// </summary>
        public bool IsPaused => videoPlayer != null && videoPlayer.Status == VideoPlayerStatus.Paused;

        public bool IsPlaying => videoPlayer != null && videoPlayer.Status == VideoPlayerStatus.Playing;

        public bool IsSelectingVideoOffset
        {
            get => isSelectingVideoOffset;
            set => SetProperty(ref isSelectingVideoOffset, value);
        }

        public bool IsSpeedVisible
        {
            get => isSpeedVisible;
            set => SetProperty(ref isSpeedVisible, value);
        }

        public LockMode LockMode
        {
            get => lockMode;
            // Sends the lock signal before storing the value, even when already LockedPrimary, so
            // any other primary player demotes itself; the setting is stored only when SetProperty
            // reports a change.
            set
            {
                if (value == LockMode.LockedPrimary)
                {
                    signalBus.Send(new VideoPlayerLocked(this));
                }

                if (SetProperty(ref lockMode, value))
                {
                    videoPlayerSetting.LockMode = value;
                }
            }
        }

        public bool Mute
        {
            get => mute;
            // Writes straight to the player, so a player must be assigned; the notification is
            // raised even if the value is unchanged.
            set
            {
                mute = value;
                videoPlayer.Mute = value;
                OnPropertyChanged(nameof(Mute));
            }
        }

        public DelegateCommand NextFrameCommand { get; }

        public ICommand NextOneSecCommand { get; }

        public DelegateCommand NormalSpeedCommand { get; }

        public bool OptionsPanelVisible
        {
            get => optionsPanelVisible;
            set =>
                SetProperty(ref optionsPanelVisible, value,
                    () => { videoPlayerSetting.IsOptionsPanelVisible = value; });
        }

        public ICommand PauseCommand { get; }

        public ICommand PlayCommand { get; }

        public ICommand PrevFrameCommand { get; set; }

        public ICommand RemoveVideoPlayerMenuCommand { get; }

        public DelegateCommand SelectVideoCommand { get; }

        public DelegateCommand SettingsCommand { get; }

        public DelegateCommand StopCommand { get; }

        public DelegateCommand TimelineDraggedCommand { get; set; }

        public long TimelineMaximum
        {
            get => timelineMaximum;
            set => SetProperty(ref timelineMaximum, value);
        }

        public string TimelinePosition
        {
            get => timelinePosition;
            set => SetProperty(ref timelinePosition, value);
        }

        /// <summary>
        /// Ignores equal values and values set while the timeline is being dragged; otherwise it
        /// queues a seek and promotes a Locked player to primary, since the user moved this
        /// player's timeline.
        /// </summary>
        public long TimelineValue
        {
            get => timelineValue;
            set
            {
                if (timelineValue == value)
                {
                    return;
                }

                if (IsDraggingTimeline)
                {
                    return;
                }

                timelineValue = value;
                videoTimelineChangedSubject.OnNext(timelineValue);
                TryPromoteToPrimary();
            }
        }

        public DelegateCommand ToggleLockedCommand { get; }

        public ICommand ToggleMuteCommand { get; private set; }

        public DelegateCommand ToggleSelectVideoOffsetCommand { get; }

        public string VideoFile
        {
            get => videoFile;
            set =>
                SetProperty(ref videoFile, value,
                    () => { videoPlayerSetting.VideoFile = value; });
        }

        public string VideoLength
        {
            get => videoLength;
            set => SetProperty(ref videoLength, value);
        }

        public long VideoOffset
        {
            get => videoOffset;
            set =>
                SetProperty(ref videoOffset, value,
                    () => { videoPlayerSetting.Offset = value; });
        }

        public IMediaPlayer VideoPlayer
        {
            get => videoPlayer;
            // Wires the player's events and loads the current VideoFile at the stored
            // timelineValue, so those should be set before the player is assigned.
            set
            {
                videoPlayer = value;

                InitializePlayer();
                LoadMovie();
            }
        }

        /// <summary>
        /// Stops and disposes the player and the four sampled pipelines; calls after the first do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            videoPlayer?.Stop();
            videoPlayer?.Dispose();
            disposables?.Dispose();

            disposed = true;
        }

        /// <summary>
        /// Hands dropped paths to OnDropFiles listeners without loading any of them here.
        /// </summary>
        public void OnFileDrop(string[] filepaths, DragDropKeyStates dragDropKeyStates)
        {
            OnDropFiles?.Invoke(this, new VideoFilesEventArgs(filepaths));
        }

        /// <summary>
        /// Moves this player to the session's data point. It does nothing without a player, while
        /// playing so playback is not fought, when Unlocked, or when the session has no positive
        /// start time. The call right after this player reported its own time is skipped once and
        /// the flag cleared.
        /// </summary>
        public void DataPointChanged(ICompositeSessionController compositeSession)
        {
            if (VideoPlayer == null)
            {
                return;
            }

            if (IsPlaying)
            {
                return;
            }

            if (LockMode == LockMode.Unlocked)
            {
                return;
            }

            if (compositeSession.StartTime <= 0)
            {
                return;
            }

            if (!ignoreNextDataPointChanged)
            {
                // Marks the coming seek so HandleVideoTimeChangeChanged will not report it back to
                // the session.
                ignoreNextVideoTimeChanged = true;

                sessionDataPointChangedSubject.OnNext(compositeSession);
            }

            ignoreNextDataPointChanged = false;
        }

        public IEnumerable<IContextMenuItemViewModel> GetContextMenuItems()
        {
            var itemsInternal = new List<IContextMenuItemViewModel>()
            {
                contextMenuManager.CreateMenuItem("Remove Video Player", false, RemoveVideoPlayerMenuCommand)
            };

            //Add the plugin-defined items.
            itemsInternal.AddRange(displayContextMenuItems);

            return itemsInternal;
        }

        /// <summary>
        /// Logs and returns when VideoFile is not on disk; otherwise opens it at the saved
        /// timelineValue, refreshes the timeline display, resets speed to 1 and marks the file
        /// loaded.
        /// </summary>
        public void LoadMovie()
        {
            if (!fileSystemProvider.FileExists(VideoFile))
            {
                logger.Error("The file " + VideoFile + " can't be loaded because don't exists on disk");

                return;
            }

            videoPlayer.SetFileToPlay(VideoFile);
            videoPlayer.LoadFirstFrame(timelineValue);

            UpdateVideoPosition();

            CurrentSpeed = 1;

            IsFileLoaded = true;
        }

        public void PauseVideo()
        {
            if (VideoPlayer == null)
            {
                return;
            }

            videoPlayer.Pause();

            // IsPaused is computed, so its change is announced here.
            OnPropertyChanged(nameof(IsPaused));

            UpdateVideoPosition();
        }

        /// <summary>
        /// Restores saved state; timelineValue is written to the field, bypassing the TimelineValue
        /// setter that would seek the player and promote it to primary.
        /// </summary>
        public void UpdateSettings(VideoPlayerSetting videoPlayerSetting)
        {
            if (videoPlayerSetting == null)
            {
                return;
            }

            VideoFile = videoPlayerSetting.VideoFile;
            timelineValue = videoPlayerSetting.TimelineValue;
            VideoOffset = videoPlayerSetting.Offset;

            // The options panel is forced visible when no file is set, whatever was saved.
            OptionsPanelVisible = string.IsNullOrEmpty(VideoFile) || videoPlayerSetting.IsOptionsPanelVisible;
            // Applied last; a saved LockedPrimary sends the lock signal and demotes any other
            // primary player.
            LockMode = videoPlayerSetting.LockMode;
        }

        /// <summary>
        /// Clears the player's file before StopVideo, which also demotes a primary player to
        /// Locked.
        /// </summary>
        public void ClearMovie()
        {
            videoPlayer.SetFileToPlay(null);

            StopVideo();

            VideoFile = null;
            IsFileLoaded = false;
        }

        public void SendError(string errorMessage)
        {
            signalBus.SendStatusMessage(errorMessage, StatusMessageState.Error);
        }

        private void BackOneSec()
        {
            // Seeks relative to the last known timeline value, not the live player position, e.g.
            // 5000 ms goes to 4000 ms.
            videoPlayer.PositionTime = timelineValue - 1000;
        }

        private void CloseVideo()
        {
            OnClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// At exactly 1.0 the step depends on direction; above 1 both directions use 0.25 and below
        /// 1 both use 0.10, e.g. 1.25 slowed gives 1.0 and 0.9 sped up uses 0.10.
        /// </summary>
        private float GetIncreaseDecreaseRate(bool goingBack)
        {
            if (CurrentSpeed == 1.0f)
            {
                return goingBack ? VideoBackwardSpeedStep : VideoForwardSpeedStep;
            }

            return CurrentSpeed > 1
                ? VideoForwardSpeedStep
                : VideoBackwardSpeedStep;
        }

        /// <summary>
        /// Resumes paused playback before slowing; speeds that fall below 0 are stored but not sent
        /// to the player.
        /// </summary>
        private void GoBackForward()
        {
            if (IsPaused)
            {
                PlayVideo();
            }

            CurrentSpeed -= GetIncreaseDecreaseRate(true);
        }

        private void GoFastForward()
        {
            if (IsPaused)
            {
                PlayVideo();
            }

            CurrentSpeed += GetIncreaseDecreaseRate(false);
        }

        private void GoToNextFrame()
        {
            videoPlayer.NextFrame();
        }

        private void GoToPrevFrame()
        {
            videoPlayer.PrevFrame();
        }

        /// <summary>
        /// Logs the player's details and shows its message as an error status.
        /// </summary>
        private void HandleVideoPlayerOnError(object sender, VideoPlayerErrorsEventArgs e)
        {
            logger.Error($"VideoPlayer component error: {e.Message}. Call site: {e.CallSite}. Version: {e.AssemblyVersion}.");
            logger.Error(e.StackTrace);
            SendError(e.Message);
        }

        /// <summary>
        /// Only a primary player reports its time to the session, and the report is skipped once
        /// after a session-driven seek. The timeline display is refreshed for every time change
        /// whatever the lock mode.
        /// </summary>
        private void HandleVideoTimeChangeChanged(object sender, VideoFrameEventArgs e)
        {
            if (LockMode == LockMode.LockedPrimary)
            {
                if (!ignoreNextVideoTimeChanged)
                {
                    // Marks that the session's coming data point change is an echo of this report.
                    ignoreNextDataPointChanged = true;

                    videoPositionChangedNotificationSubject.OnNext(e.Timestamp);
                }
            }

            ignoreNextVideoTimeChanged = false;

            uiUpdateSubject.OnNext(e.Timestamp);
        }

        /// <summary>
        /// Configures licensing and audio, then subscribes the handlers that drive reporting,
        /// errors, state, length and mute updates.
        /// </summary>
        private void InitializePlayer()
        {
            videoPlayer.SetLicenseKey(Resources.VideoPlayerLicenseKey, Resources.VideoPlayerUserName,
                Resources.VideoPlayerEmail);

            videoPlayer.PlayAudio = true;

            videoPlayer.OnVideoTimeChange += HandleVideoTimeChangeChanged;
            videoPlayer.OnError += HandleVideoPlayerOnError;
            videoPlayer.OnStateChange += VideoPlayerOnStateChange;
            videoPlayer.OnLengthChanged += VideoPlayerOnLengthChanged;
            videoPlayer.OnMuted += VideoPlayerMuted;
        }

        private void NextOneSec()
        {
            // Seeks relative to the last known timeline value, e.g. 5000 ms goes to 6000 ms.
            videoPlayer.PositionTime = timelineValue + 1000;
        }

        /// <summary>
        /// Demotes this player from primary to Locked when another player becomes primary, pausing
        /// it so only one player drives the session.
        /// </summary>
        private void OnVideoPlayerLocked(VideoPlayerLocked videoPlayerLocked)
        {
            if (videoPlayerLocked.Data == this)
            {
                //The locked event came from this view model, ignore it.
                return;
            }

            if (LockMode != LockMode.LockedPrimary)
            {
                //We're not the primary player, ignore it.
                return;
            }

            LockMode = LockMode.Locked;

            if (IsPlaying)
            {
                PauseVideo();
            }
        }

        private void PlayVideo()
        {
            // Promoting before playing lets this player drive the session once it starts.
            TryPromoteToPrimary();

            videoPlayer.Play();
        }

        /// <summary>
        /// Loads the first chosen file into this player if it exists, and hands every other chosen
        /// file to OnDropFiles listeners, even when the first is missing.
        /// </summary>
        private void SelectVideoFile()
        {
            string[] fileNames = dialogProvider.ShowOpenMultiFileDialog(SupportedFileFormats, VideoFile);

            if (fileNames.Length == 0)
            {
                return;
            }

            string[] filesToOpen = fileNames.Skip(1).ToArray();

            if (fileSystemProvider.FileExists(fileNames[0]))
            {
                VideoFile = fileNames[0];
                LoadMovie();
            }

            if (filesToOpen.Any())
            {
                OnDropFiles?.Invoke(this, new VideoFilesEventArgs(filesToOpen.ToArray()));
            }
        }

        private void SetNormalSpeed()
        {
            if (IsPaused)
            {
                PlayVideo();
            }

            CurrentSpeed = 1;
        }

        private void StopVideo()
        {
            videoPlayer.Stop();

            if (LockMode == LockMode.LockedPrimary)
            {
                LockMode = LockMode.Locked;
            }
        }

        /// <summary>
        /// Unlocked becomes LockedPrimary if playing, otherwise Locked; either locked mode becomes
        /// Unlocked.
        /// </summary>
        private void ToggleLocked()
        {
            if (LockMode == LockMode.Unlocked)
            {
                LockMode = IsPlaying ? LockMode.LockedPrimary : LockMode.Locked;

                return;
            }

            if (LockMode == LockMode.Locked || LockMode == LockMode.LockedPrimary)
            {
                LockMode = LockMode.Unlocked;
            }
        }

        private void ToggleMute()
        {
            Mute = !Mute;
        }

        private void ToggleSettings()
        {
            OptionsPanelVisible = !OptionsPanelVisible;
        }

        /// <summary>
        /// Only a Locked player is promoted; Unlocked and already primary players are left as they
        /// are.
        /// </summary>
        private void TryPromoteToPrimary()
        {
            if (LockMode == LockMode.Locked)
            {
                LockMode = LockMode.LockedPrimary;
            }
        }

        /// <summary>
        /// Bypasses the TimelineValue setter so the player is not sought again and lock mode is
        /// unchanged; it stores the value in the settings and notifies the view.
        /// </summary>
        private void UpdateTimelineValue(long time)
        {
            timelineValue = time;
            videoPlayerSetting.TimelineValue = time;
            OnPropertyChanged(nameof(TimelineValue));
        }

        /// <summary>
        /// Formats the duration as hours, minutes, seconds and milliseconds and uses it as the
        /// slider maximum.
        /// </summary>
        private void UpdateVideoDuration(long durationTime)
        {
            VideoLength = TimeSpan.FromMilliseconds(durationTime).ToString(TimeSpanToTimeStringFormat);
            TimelineMaximum = durationTime;
        }

        /// <summary>
        /// A timelineValue of -1 resets the display to 0 instead of taking the player position. If
        /// formatting throws, for example an OverflowException from TimeSpan.FromMilliseconds on an
        /// out-of-range value, the timeline is reset to 0.
        /// </summary>
        private void UpdateVideoPosition(long videoPosition)
        {
            try
            {
                UpdateTimelineValue(timelineValue == -1 ? 0 : videoPosition);
                TimelinePosition = TimeSpan.FromMilliseconds(timelineValue).ToString(TimeSpanToTimeStringFormat);
            }
            catch (Exception)
            {
                timelineValue = 0;
                UpdateTimelineValue(timelineValue);
                TimelinePosition = TimeSpan.FromMilliseconds(timelineValue).ToString(TimeSpanToTimeStringFormat);
            }
        }

        private void UpdateVideoPosition()
        {
            UpdateVideoPosition(videoPlayer.PositionTime);
        }

        /// <summary>
        /// Converts the session point to video milliseconds, e.g. Point - StartTime = 7,000,000,000
        /// ns gives 7000 ms, minus offset 500 gives 6500 ms. Times past the duration or below 0
        /// only move the timeline to that edge without seeking. Timeline updates are scheduled on
        /// the dispatcher because this runs on the task pool.
        /// </summary>
        private void UpdateVideoPositionFromSessionPosition(ICompositeSessionController compositeSessionController)
        {
            long timeFromStart = (compositeSessionController.Point - compositeSessionController.StartTime) / MillisecondsToNanoseconds - VideoOffset;
            long durationTime = videoPlayer.Duration;
            if (timeFromStart > durationTime)
            {
                Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
                {
                    UpdateTimelineValue(durationTime);
                });

                return;
            }

            if (timeFromStart < 0)
            {
                Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
                {
                    UpdateTimelineValue(0);
                });

                return;
            }

            videoPlayer.PositionTime = timeFromStart;

            string position = TimeSpan.FromMilliseconds(timeFromStart).ToString(TimeSpanToTimeStringFormat);

            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
            {
                UpdateTimelineValue(timeFromStart);
                TimelinePosition = position;
            });
        }

        /// <summary>
        /// Records the player's mute in the field only, without writing it back to the player as
        /// the Mute setter would.
        /// </summary>
        private void VideoPlayerMuted(object sender, EventArgs e)
        {
            mute = true;
            OnPropertyChanged(nameof(Mute));
        }

        private void VideoPlayerOnLengthChanged(object sender, VideoLengthEventArgs e)
        {
            UpdateVideoDuration(e.Duration);
        }

        /// <summary>
        /// Raises notifications for the computed playing and paused states whenever the player's
        /// status changes.
        /// </summary>
        private void VideoPlayerOnStateChange(object sender, VideoPlayerStatus e)
        {
            OnPropertyChanged(nameof(IsPlaying));
            OnPropertyChanged(nameof(IsPaused));
        }
    }
}
