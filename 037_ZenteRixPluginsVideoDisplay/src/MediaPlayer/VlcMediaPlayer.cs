/*
 * Wraps a LibVLC media player behind IMediaPlayer, forwarding playback commands, mapping LibVLC
 * states to VideoPlayerStatus and re-raising LibVLC events as its own. While playing, a 25 ms Rx
 * interval raises OnVideoTimeChange with a time that a Stopwatch interpolates between LibVLC's
 * Time updates. LoadFirstFrame shows a frame by starting playback with a pause flag set: the first
 * TimeChanged pauses, and the Paused handler then applies any pending seek. Reaching the end
 * reloads the same file and shows its first frame. LibVLC dialogs go to delegates given through
 * SetDialogHandlers, and the wrapped player, LibVLC instance and view are disposed with this
 * object.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

using LibVLCSharp.Shared;
using LibVLCSharp.WinForms;

using ZenteRix.Api.Core.System;

using ZenteRix.Plugins.VideoDisplay.Interfaces;
using ZenteRix.Plugins.VideoDisplay.Model;

using LibVlcMediaPlayer = LibVLCSharp.Shared.MediaPlayer;

namespace ZenteRix.Plugins.VideoDisplay.MediaPlayer
{
    internal sealed class VlcMediaPlayer : DisposableBase, IMediaPlayer
    {
        #region Public events

        public event EventHandler<VideoPlayerErrorsEventArgs> OnError;
        public event EventHandler<VideoLengthEventArgs> OnLengthChanged;
        public event EventHandler OnMuted;
        public event EventHandler<VideoPlayerStatus> OnStateChange;
        public event EventHandler<VideoFrameEventArgs> OnVideoTimeChange;

        #endregion Public events

        #region Public properties

        /// <summary>
        /// LibVLC reports the length in milliseconds, the same unit as PositionTime and the time
        /// events.
        /// </summary>
        public long Duration => this.mediaPlayerImplementation.Length;

        public bool Loop { get; set; }

        public bool Mute
        {
            get => this.mediaPlayerImplementation.Mute;
            set => this.mediaPlayerImplementation.Mute = value;
        }

        public bool PlayAudio { get; set; } = true;

        public long PositionTime
        {
            get { return this.mediaPlayerImplementation.Time; }
            set
            {
                // Only the upper end is clamped: with a 60000 ms file, setting 90000 seeks to
                // 60000.
                var time = Math.Min(value, this.mediaPlayerImplementation.Length);
                this.mediaPlayerImplementation.Time = time;
                // While not playing, the interval timer isn't running, so the new position is
                // reported once here; during playback the next tick reports it.
                if (this.mediaPlayerImplementation.IsPlaying == false)
                {
                    NotifyTimeChanged();
                }
            }
        }

        public VideoPlayerStatus Status
        {
            get
            {
                // The wrapped player is disposed along with this object, so after disposal the
                // status is answered without touching it.
                if (IsDisposed)
                {
                    return VideoPlayerStatus.NothingSpecial;
                }

                switch (this.mediaPlayerImplementation.State)
                {
                    case VLCState.Ended:
                        return VideoPlayerStatus.Ended;

                    case VLCState.Error:
                        return VideoPlayerStatus.Error;

                    case VLCState.NothingSpecial:
                        return VideoPlayerStatus.NothingSpecial;

                    case VLCState.Opening:
                        return VideoPlayerStatus.Opening;

                    case VLCState.Buffering:
                        return VideoPlayerStatus.Buffering;

                    case VLCState.Playing:
                        return VideoPlayerStatus.Playing;

                    case VLCState.Paused:
                        return VideoPlayerStatus.Paused;

                    case VLCState.Stopped:
                        return VideoPlayerStatus.Stopped;

                    // A VLCState outside the eight mapped ones throws, naming the state.
                    default:
                        throw new NotSupportedException(this.mediaPlayerImplementation.State.ToString());
                }
            }
        }

        public string VideoFile { get; set; }

        #endregion Public properties

        #region Private fields

        /// <summary>
        /// Milliseconds between time reports during playback, about 40 per second.
        /// </summary>
        private const int TimeUpdateInterval = 25;
        private readonly LibVLC libVlc;
        /// <summary>
        /// Shared by disposal and GetCurrentTime, so a timer tick never reads Time and Rate while
        /// the player is being disposed.
        /// </summary>
        private readonly object locker = new object();

        private readonly LibVlcMediaPlayer mediaPlayerImplementation;
        /// <summary>
        /// Runs only while playing, between StartTimer and StopTimer, and is never reset;
        /// GetCurrentTime uses differences of its reading, scaled by the playback rate.
        /// </summary>
        private readonly Stopwatch timeInterpolator = new Stopwatch();
        private readonly VideoView videoView;
        /// <summary>
        /// The four delegate fields hold the callbacks passed to SetDialogHandlers; any may be
        /// null, and the dialog methods then dismiss the dialog or do nothing.
        /// </summary>
        private Action<bool, float, CancellationToken> displayProgress;

        /// <summary>
        /// Pending seek set by LoadFirstFrame: when true, the next Paused event moves to
        /// goToVideoPosition and clears the flag.
        /// </summary>
        private bool goToPositionAfterPlaying;

        private long goToVideoPosition;
        /// <summary>
        /// Interpolation baseline: the last distinct Time read from LibVLC, and the rate-scaled
        /// Stopwatch reading taken when it was seen; Stopped resets both to zero.
        /// </summary>
        private long lastPlayTime;
        private long lastPlayTimeGlobal;

        private Func<string, string, bool, CancellationToken, UserPasswordDetail?> login;
        /// <summary>
        /// Set by LoadFirstFrame so that the first TimeChanged after Play pauses the player,
        /// leaving one frame on screen.
        /// </summary>
        private bool pauseAfterPlaying;

        private Func<string, string, string, string, int, CancellationToken, int?> question;
        /// <summary>
        /// Subscription to the 25 ms interval; disposing it stops the time reports.
        /// </summary>
        private IDisposable timeUpdater;
        private Action<float> updateProgress;

        #endregion Private fields

        #region Constructors

        /// <summary>
        /// Handlers attached here are detached in OnDisposeManagedResources, which also disposes
        /// all three arguments.
        /// </summary>
        public VlcMediaPlayer(LibVlcMediaPlayer mediaPlayerImplementation, LibVLC libVlc, VideoView videoView)
        {
            this.mediaPlayerImplementation = mediaPlayerImplementation;
            this.libVlc = libVlc;
            this.videoView = videoView;

            this.mediaPlayerImplementation.Playing += MediaPlayerImplementationPlaying;
            this.mediaPlayerImplementation.Paused += MediaPlayerImplementationPaused;
            this.mediaPlayerImplementation.Stopped += MediaPlayerImplementationStopped;
            this.mediaPlayerImplementation.EndReached += MediaPlayerImplementationEndReached;
            this.mediaPlayerImplementation.LengthChanged += MediaPlayerImplementationLengthChanged;
            this.mediaPlayerImplementation.TimeChanged += MediaPlayerImplementationTimeChanged;
            this.mediaPlayerImplementation.Muted += MediaPlayerImplementationMuted;
        }

        #endregion Constructors

        #region Public methods

        public void LoadFirstFrame(long goToPosition)
        {
            // Without media set through SetFileToPlay there is nothing to play, so the call does
            // nothing.
            if (this.mediaPlayerImplementation.Media == null)
            {
                return;
            }

            // Blocks the calling thread until LibVLC has parsed the media from local sources,
            // before playback starts.
            this.mediaPlayerImplementation.Media.Parse(MediaParseOptions.FetchLocal).Wait();
            this.pauseAfterPlaying = true;
            // Example: LoadFirstFrame(5000) plays, the first TimeChanged pauses, and the Paused
            // handler sets Time to 5000 and reports it. Zero or a negative position only pauses at
            // the start.
            if (goToPosition > 0)
            {
                this.goToPositionAfterPlaying = true;
                this.goToVideoPosition = goToPosition;
            }
            else
            {
                this.goToPositionAfterPlaying = false;
                this.goToVideoPosition = 0;
            }
            this.mediaPlayerImplementation.Play();
        }

        public void NextFrame()
        {
            this.mediaPlayerImplementation.NextFrame();
            // The new time is reported at once rather than waiting for a timer tick.
            NotifyTimeChanged();
        }

        public void Pause()
        {
            // LibVLC's Pause toggles, so calling it while already paused would resume; the
            // IsPlaying check prevents that.
            if (this.mediaPlayerImplementation.IsPlaying == false)
            {
                return;
            }

            this.mediaPlayerImplementation.Pause();
        }

        public void Play()
        {
            // Clears any pending first-frame pause and seek left by LoadFirstFrame, so this
            // playback keeps running.
            this.pauseAfterPlaying = false;
            this.goToVideoPosition = 0;
            this.goToPositionAfterPlaying = false;
            this.mediaPlayerImplementation.Play();
        }

        public void PrevFrame()
        {
            // Steps back by one frame duration, so at 25 fps the time moves 40
            // ms back. Values below zero go to LibVLC unclamped.
            var fps = this.mediaPlayerImplementation.Fps;
            var frameDuration = fps > 0 ? (long)Math.Round(1000.0 / fps) : 0;
            PositionTime = this.mediaPlayerImplementation.Time - frameDuration;
        }

        public void SetDialogHandlers(Action<float> updateProgressAction,
            Action<bool, float, CancellationToken> displayProgressAction,
            Func<string, string, string, string, int, CancellationToken, int?> questionAction,
            Func<string, string, bool, CancellationToken, UserPasswordDetail?> loginAction)
        {
            this.updateProgress = updateProgressAction;
            this.displayProgress = displayProgressAction;
            this.question = questionAction;
            this.login = loginAction;

            // The delegates are stored before registration so LibVLC's dialog callbacks find them.
            this.libVlc.SetDialogHandlers(Error, Login, Question, DisplayProgress, UpdateProgress);
        }

        public void SetFileToPlay(string file)
        {
            VideoFile = file;

            // A null file detaches and disposes the current media, so LoadFirstFrame then returns
            // early.
            if (file == null)
            {
                this.mediaPlayerImplementation.Media?.Dispose();
                this.mediaPlayerImplementation.Media = null;
                return;
            }

            // The previous Media is disposed before a new one is built from the given file string.
            this.mediaPlayerImplementation.Media?.Dispose();
            this.mediaPlayerImplementation.Media = new Media(this.libVlc, file);
        }

        public void SetLicenseKey(string videoPlayerLicenseKey, string videoPlayerUserName, string videoPlayerEmail)
        {
        }

        public void SetSpeed(float value)
        {
            var currentTime = GetCurrentTime();
            var currentPosition = this.mediaPlayerImplementation.Time;
            // Rebases the interpolation so the reported time doesn't jump when the rate changes.
            // Example: Time 10000, Stopwatch 4000 ms, current estimate 10200, new rate 2:
            // lastPlayTimeGlobal = 10000 + 8000 - 10200 = 7800, and a read at the same instant
            // gives 10000 + 4000×2 - 7800 = 10200.
            this.lastPlayTimeGlobal = currentPosition + (long)(this.timeInterpolator.ElapsedMilliseconds * value) - currentTime;
            this.mediaPlayerImplementation.SetRate(value);
        }

        public void Stop()
        {
            this.mediaPlayerImplementation.Stop();
        }

        #endregion Public methods

        #region Protected methods

        protected override void OnDisposeManagedResources()
        {
            lock (this.locker)
            {
                // The timer is stopped first so no tick reads from the player while it is being
                // disposed.
                StopTimer();
                this.mediaPlayerImplementation.Playing -= MediaPlayerImplementationPlaying;
                this.mediaPlayerImplementation.Paused -= MediaPlayerImplementationPaused;
                this.mediaPlayerImplementation.Stopped -= MediaPlayerImplementationStopped;
                this.mediaPlayerImplementation.EndReached -= MediaPlayerImplementationEndReached;
                this.mediaPlayerImplementation.LengthChanged -= MediaPlayerImplementationLengthChanged;
                this.mediaPlayerImplementation.TimeChanged -= MediaPlayerImplementationTimeChanged;
                this.mediaPlayerImplementation.Muted -= MediaPlayerImplementationMuted;

                // Disposed in the order view, player, LibVLC instance, with the instance last.
                this.videoView?.Dispose();
                this.mediaPlayerImplementation?.Dispose();
                this.libVlc?.Dispose();
            }
        }

        #endregion Protected methods

        #region Private methods

        private Task DisplayProgress(Dialog dialog, string title, string text, bool indeterminate, float position, string cancelText, CancellationToken token)
        {
            // Only the indeterminate flag, position and token reach the delegate; title, text and
            // cancel text are dropped.
            this.displayProgress?.Invoke(indeterminate, position, token);
            return Task.CompletedTask;
        }

        private Task Error(string title, string text)
        {
            // The event is raised with a null sender and only the dialog text; the title is
            // dropped.
            OnError?.Invoke(null, new VideoPlayerErrorsEventArgs(text, string.Empty, string.Empty, string.Empty));
            return Task.CompletedTask;
        }

        private long GetCurrentTime()
        {
            long playTime;
            float rate;
            // Reading Time and Rate under the same lock as disposal keeps the reads from
            // overlapping it.
            lock (this.locker)
            {
                if (IsDisposed)
                {
                    return 0;
                }

                playTime = this.mediaPlayerImplementation.Time;
                rate = this.mediaPlayerImplementation.Rate;
            }

            // LibVLC's Time stays unchanged between its own updates; while it does and isn't 0,
            // the rate-scaled Stopwatch time since that value was first seen is added. Example at
            // rate 1: Time 1000 first seen at Stopwatch 500 sets the baseline 500; 25 ms later
            // Time is still 1000, so 1000 + 525 - 500 = 1025 is returned.
            if (this.lastPlayTime == playTime && this.lastPlayTime != 0)
            {
                playTime += (long)(this.timeInterpolator.ElapsedMilliseconds * rate - this.lastPlayTimeGlobal);
            }
            else
            {
                // A new Time value becomes the baseline and is returned as is.
                this.lastPlayTime = playTime;
                this.lastPlayTimeGlobal = (long)(this.timeInterpolator.ElapsedMilliseconds * rate);
            }

            return playTime;
        }

        private Task Login(Dialog dialog, string title, string text, string defaultUsername, bool askStore, CancellationToken token)
        {
            var user = this.login?.Invoke(text, defaultUsername, askStore, token);

            // A null result dismisses the LibVLC dialog; otherwise the credentials are posted back
            // along with the askStore flag.
            if (user == null)
            {
                dialog.Dismiss();
                return Task.CompletedTask;
            }

            dialog.PostLogin(user.Value.User, user.Value.Password, askStore);
            return Task.CompletedTask;
        }

        private void MediaPlayerImplementationEndReached(object sender, EventArgs e)
        {
            // Stops the timer and reports the Ended state, then reloads the same file and shows
            // its first frame on a worker task, outside LibVLC's event callback.
            StopTimer();
            OnStateChange?.Invoke(this, Status);
            _ = Task.Factory.StartNew(() =>
            {
                SetFileToPlay(VideoFile);
                LoadFirstFrame(0);
            });
        }

        private void MediaPlayerImplementationLengthChanged(object sender, MediaPlayerLengthChangedEventArgs e)
        {
            OnLengthChanged?.Invoke(this, new VideoLengthEventArgs(e.Length));
        }

        private void MediaPlayerImplementationMuted(object sender, EventArgs e)
        {
            OnMuted?.Invoke(this, e);
        }

        private void MediaPlayerImplementationPaused(object sender, EventArgs eventArgs)
        {
            OnStateChange?.Invoke(this, Status);
            StopTimer();
            if (this.goToPositionAfterPlaying)
            {
                // Cleared first so later Paused events don't seek again.
                this.goToPositionAfterPlaying = false;
                _ = Task.Factory.StartNew(() =>
                {
                    // Applied on a worker task rather than inside LibVLC's Paused callback, then
                    // reported by hand since the timer is stopped.
                    this.mediaPlayerImplementation.Time = this.goToVideoPosition;
                    NotifyTimeChanged();
                });
            }
        }

        private void MediaPlayerImplementationPlaying(object sender, EventArgs eventArgs)
        {
            // The state is reported before the time reports start.
            OnStateChange?.Invoke(this, Status);
            StartTimer();
        }

        private void MediaPlayerImplementationStopped(object sender, EventArgs eventArgs)
        {
            OnStateChange?.Invoke(this, Status);
            // Zeroing the baseline makes the next GetCurrentTime take LibVLC's Time as is.
            this.lastPlayTimeGlobal = 0;
            this.lastPlayTime = 0;
            StopTimer();
        }

        private void MediaPlayerImplementationTimeChanged(object sender, MediaPlayerTimeChangedEventArgs e)
        {
            // Runs once per LoadFirstFrame: the flag is cleared before pausing.
            if (this.pauseAfterPlaying)
            {
                this.pauseAfterPlaying = false;
                this.mediaPlayerImplementation.Pause();
            }
        }

        private void NotifyTimeChanged()
        {
            // Called from the Rx interval on a thread-pool thread as well as from whatever thread
            // seeks, so handlers can't assume the UI thread.
            OnVideoTimeChange?.Invoke(this, new VideoFrameEventArgs(GetCurrentTime()));
        }

        private Task Question(Dialog dialog, string title, string text, DialogQuestionType type, string cancelText, string firstActionText, string secondActionText, CancellationToken token)
        {
            // The question type reaches the delegate as an int; a null answer dismisses the
            // dialog, otherwise the returned number is posted as the chosen action.
            var response = this.question?.Invoke(text, cancelText, firstActionText, secondActionText, (int)type, token);

            if (response == null)
            {
                dialog.Dismiss();
                return Task.CompletedTask;
            }

            dialog.PostAction(response.Value);
            return Task.CompletedTask;
        }

        private void StartTimer()
        {
            // Start resumes without resetting the Stopwatch, and each call creates a new interval
            // subscription.
            this.timeInterpolator.Start();
            this.timeUpdater = Observable.Interval(TimeSpan.FromMilliseconds(TimeUpdateInterval))
                .Subscribe(x => NotifyTimeChanged());
        }

        private void StopTimer()
        {
            // The Stopwatch pauses but keeps its elapsed time.
            this.timeInterpolator.Stop();
            this.timeUpdater?.Dispose();
        }

        private Task UpdateProgress(Dialog dialog, float position, string text)
        {
            // Only the position is forwarded; the text is dropped.
            this.updateProgress?.Invoke(position);
            return Task.CompletedTask;
        }

        #endregion Private methods
    }
}
