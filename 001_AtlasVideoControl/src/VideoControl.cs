/*
 * Hosts a Windows Media Player control inside an ATLAS display and keeps the player's position and
 * the display's time-base cursor in step in both directions. Once the control has a size and its
 * host window title names a display, it waits half a second and attaches to the ATLAS application,
 * that display, its time base and the active layer's session. Cursor moves from ATLAS reposition
 * the player, while a 100 ms timer and the player's seek events move the cursor. The flags
 * videoDrivingAtlas, ignoreNextPos and ignoreNextTimeBase stop each side from echoing the other's
 * move back. Video comes either from one file placed relative to the session start or, when a
 * video source number is set, from clips listed by pairs of session events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AtlasVideoControl
{
    [Guid("5836D10B-FA7B-4575-8CBA-6E5FB844C528")]
    [ProgId("PRIDETIX.AtlasVideoControl")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class VideoControl : UserControl
    {
        #region Members
        /// <summary>
        /// Converts player seconds to the units of session and cursor times: 2.5 s becomes 2.5e9.
        /// </summary>
        private const double NanoSecConv = 1e9;

        /// <summary>
        /// Source n is marked by start events with id StartEventBase + n - 1 and stop events with
        /// id StopEventBase + n - 1, so source 2 uses ids 8193 and 8209; the two id ranges are 16
        /// apart.
        /// </summary>
        private const int StartEventBase = 8192;
        private const int StopEventBase = 8208;

        /// <summary>
        /// VideoClip entries built by GetLatestStreams for the selected source;
        /// UpdateMediaPlayerPosition scans all of them on each cursor move in clip mode.
        /// </summary>
        private readonly ArrayList streams = new ArrayList();

        /// <summary>
        /// Released by DisconnectDisplay with FinalReleaseComObject and set to null; the null
        /// checks elsewhere depend on that.
        /// </summary>
        private ATLAS.Application atlas;
        private ATLAS.Workbook workbook;
        private ATLAS.TimeBase timebase;
        private ATLAS.Session session;
        private ATLAS.Display display;

        /// <summary>
        /// True while the player plays or scans forward after a user start; it makes
        /// Timebase_OnNewCursor ignore the cursor moves the timer causes.
        /// </summary>
        private bool videoDrivingAtlas;
        private bool displayConnected;
        private bool sessionConnected;
        /// <summary>
        /// One-shot guards against feedback: ignoreNextTimeBase skips the cursor event caused by a
        /// seek in the player, ignoreNextPos skips the player event caused by a cursor move.
        /// startupPause makes the next play of newly loaded media pause at once.
        /// </summary>
        private bool ignoreNextTimeBase;
        private bool ignoreNextPos;
        private bool startupPause = true;

        /// <summary>
        /// Video offset in seconds, added to the player position before scaling to cursor units.
        /// </summary>
        private double playOffset;

        /// <summary>
        /// Zero selects single-file mode; a positive value selects the event pair that lists clips.
        /// </summary>
        private int videoSource;
        private string streamBaseDirectory = string.Empty;

        /// <summary>
        /// Full path, start time and offset of the clip chosen for the current cursor; all three
        /// are reset on each clip-mode reposition.
        /// </summary>
        private string filename = string.Empty;
        /// <summary>
        /// Last missing path reported, so the same path is not reported twice in a row.
        /// </summary>
        private string lastFilenameNotfound = string.Empty;
        private double fileStart;
        private double fileTimeOffset;
        #endregion

        #region Public-Methods

        public VideoControl()
        {
            InitializeComponent();

            // About ten ticks a second; each tick may move the ATLAS cursor while the video plays.
            timerDefault.Interval = 100;
        }

        ~VideoControl()
        {
            // Releases the ATLAS references if the control is collected while still connected.
            DisconnectDisplay();
        }
        #endregion

        #region COM-Regsitration
        /// <summary>
        /// Runs when the assembly is registered for COM; it adds ActiveX keys under the class's
        /// CLSID key and does nothing if that key is missing.
        /// </summary>
        [ComRegisterFunction]
        public static void ComRegister(Type t)
        {
            var subkey = @"CLSID\" + t.GUID.ToString("B");
            using (var rk = Registry.ClassesRoot.OpenSubKey(subkey, true))
            {
                if (rk == null)
                {
                    return;
                }

                var cksubkey = rk.CreateSubKey("Control");
                if (cksubkey != null)
                {
                    cksubkey.Close();
                }

                var iksubkey = rk.CreateSubKey("Insertable");
                if (iksubkey != null)
                {
                    iksubkey.Close();
                }

                using (var mksubkey = rk.CreateSubKey("MiscStatus"))
                {
                    if (mksubkey != null)
                    {
                        mksubkey.SetValue(string.Empty, "131457");
                    }
                }

                using (var tksubkey = rk.CreateSubKey("TypeLib"))
                {
                    var guid = Marshal.GetTypeLibGuidForAssembly(t.Assembly);
                    if (tksubkey != null)
                    {
                        tksubkey.SetValue(string.Empty, guid.ToString("B"));
                    }
                }

                using (var vksubkey = rk.CreateSubKey("Version"))
                {
                    var ver = t.Assembly.GetName().Version;
                    var version = string.Format("{0}.{1}", ver.Major, ver.Minor);
                    // An assembly versioned 0.0 is registered as 1.0.
                    if (version == "0.0")
                    {
                        version = "1.0";
                    }

                    if (vksubkey != null)
                    {
                        vksubkey.SetValue(string.Empty, version);
                    }
                }

                var ipsubkey = rk.OpenSubKey(@"InprocServer32", true);
                using (ipsubkey)
                {
                    if (ipsubkey != null)
                    {
                        // Records the assembly's location so COM can load it from there.
                        ipsubkey.SetValue("CodeBase", Assembly.GetExecutingAssembly().CodeBase);
                        ipsubkey.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Removes the whole CLSID key, including every subkey ComRegister wrote.
        /// </summary>
        [ComUnregisterFunction]
        public static void ComUnregister(Type t)
        {
            var subkey = @"CLSID\" + t.GUID.ToString("B");
            Registry.ClassesRoot.DeleteSubKeyTree(subkey);
        }
        #endregion


        #region User32.dll
        /// <summary>
        /// GetParent is applied twice to reach the window whose title names the display.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetParent(IntPtr hwnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowTextLength(HandleRef handle);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowText(HandleRef handle, StringBuilder text, int maxCount);
        #endregion

        #region Private-Methods

        private string GetDisplayName()
        {
            // return name of display, must take name of parent and strip pane id
            var parent = GetParent(GetParent(Handle));
            if (parent == IntPtr.Zero)
            {
                return string.Empty;
            }

            // The buffer holds the title plus its terminating null; a negative length counts as
            // zero.
            var sb = new StringBuilder(Math.Max(GetWindowTextLength(new HandleRef(this, parent)), 0) + 1);
            GetWindowText(new HandleRef(this, parent), sb, sb.Capacity);
            var index = sb.ToString().IndexOf(" -");

            // Title "Name - ..." gives "Name"; a title without " -" gives an empty name, which
            // stops VideoControlSizeChanged from connecting.
            return index > -1 ? sb.ToString().Substring(0, index) : string.Empty;
        }

        private void DisconnectDisplay()
        {
            if (!displayConnected)
            {
                return;
            }

            // Clearing the flag first makes any further call return at once.
            displayConnected = false;

            // The timer stops before the references are released so no tick uses them.
            timerDefault.Stop();

            if (timebase != null)
            {
                Marshal.FinalReleaseComObject(timebase);
                timebase = null;
            }

            if (session != null)
            {
                Marshal.FinalReleaseComObject(session);
                session = null;
            }

            if (display != null)
            {
                Marshal.FinalReleaseComObject(display);
                display = null;
            }

            if (workbook != null)
            {
                Marshal.FinalReleaseComObject(workbook);
                workbook = null;
            }

            if (atlas != null)
            {
                Marshal.FinalReleaseComObject(atlas);
                atlas = null;
            }
        }

        /// <summary>
        /// Attaches to the ATLAS application hosting this control and to the workbook's display named
        /// by the host window: the application's and the time base's events reach the handlers below
        /// from then on, the session of the display's active layer is connected and the timer starts.
        /// Without that display nothing is kept, and the next resize tries again.
        /// </summary>
        private void ConnectDisplay()
        {
            if (displayConnected)
            {
                return;
            }

            var displayName = GetDisplayName();
            atlas = new ATLAS.Application();
            workbook = (ATLAS.Workbook)atlas.Workbook;
            var displays = (ATLAS.Displays)workbook.Displays;
            // On a miss every reference taken so far is released and cleared, and displayConnected
            // stays false so a later call can retry.
            if (!DoesDisplayExist(displayName, displays))
            {
                Marshal.FinalReleaseComObject(displays);
                Marshal.FinalReleaseComObject(workbook);
                Marshal.FinalReleaseComObject(atlas);
                workbook = null;
                atlas = null;
                return;
            }

            display = (ATLAS.Display)displays[displayName];
            // The Displays collection is needed only for the lookup and is released right after
            // it.
            Marshal.FinalReleaseComObject(displays);
            timebase = (ATLAS.TimeBase)display.TimeBase;

            // Subscribed before the session connects, so events from here on reach the handlers.
            atlas.OnExit += Atlas_OnExit;
            atlas.OnSessionLoaded += Atlas_OnSessionLoaded;
            atlas.OnSessionClosed += Atlas_OnSessionClosed;
            timebase.OnNewCursor += Timebase_OnNewCursor;

            displayConnected = true;
            // ConnectSession needs display set; the timer started afterwards retries the session
            // if none is loaded yet.
            ConnectSession();
            timerDefault.Start();
        }

        /// <summary>
        /// Connects the session loaded in the display's active layer and loads this display's video
        /// settings for it; with no session loaded it stays unconnected, and the timer tries again.
        /// </summary>
        private void ConnectSession()
        {
            var layer = display.ActiveLayer;
            if (layer.IsSessionLoaded)
            {
                session = (ATLAS.Session)layer.Session;
                sessionConnected = true;
                // Session must be set first, since UpdateMediaPlayerPosition at the end of
                // LoadLatestProperties returns while session is null.
                LoadLatestProperties();
            }

            // The layer is released whether or not a session was loaded.
            Marshal.FinalReleaseComObject(layer);
        }

        /// <summary>
        /// Lets the closed session go. Its clips go with it, and the video source is forgotten so that
        /// the next session's clips are read when it connects.
        /// </summary>
        private void DisconnectSession()
        {
            sessionConnected = false;
            streams.Clear();
            videoSource = 0;

            if (session != null)
            {
                Marshal.FinalReleaseComObject(session);
                session = null;
            }
        }

        /// <summary>
        /// Reads this display's video settings through AtlasUserProperties, with keys made of the
        /// display name and a suffix such as "_VideoTimeOffset", then moves the player to the
        /// cursor.
        /// </summary>
        private void LoadLatestProperties()
        {
            var displayName = GetDisplayName();

            var prevSource = videoSource;
            playOffset = AtlasUserProperties.GetUserProperty<double>(workbook, displayName + "_VideoTimeOffset");
            videoSource = AtlasUserProperties.GetUserProperty<int>(workbook, displayName + "_VideoStream");
            streamBaseDirectory = AtlasUserProperties.GetUserProperty<string>(workbook, displayName + "_VideoBaseDir");

            // Clips are re-read only when a positive source differs from the previous one; as
            // DisconnectSession sets the source to 0, a new session always re-reads. With source 0
            // or an unchanged source the player gets the "_VideoFile" URL and is closed when that
            // is empty.
            if (videoSource > 0 && videoSource != prevSource)
            {
                GetLatestStreams();
            }
            else
            {
                MediaPlayer.Ctlenabled = true;
                MediaPlayer.settings.autoStart = true;
                MediaPlayer.URL = AtlasUserProperties.GetUserProperty<string>(workbook, displayName + "_VideoFile");
                if (MediaPlayer.URL == string.Empty)
                {
                    MediaPlayer.close();
                }
            }

            var rate = AtlasUserProperties.GetUserProperty<double>(workbook, displayName + "_VideoSpeed");
            // A rate of zero or less leaves the current playback rate.
            if (rate > 0)
            {
                MediaPlayer.settings.rate = rate;
            }

            UpdateMediaPlayerPosition();
        }

        /// <summary>
        /// Rebuilds streams: each start event carrying the source's start id is paired with the
        /// first stop event carrying its stop id at or after the start's position, and the pair
        /// becomes one VideoClip.
        /// </summary>
        private void GetLatestStreams()
        {
            if (session == null)
            {
                return;
            }

            streams.Clear();

            // get start and stop tag ids being used
            var startTag = StartEventBase + (videoSource - 1);
            var stopTag = StopEventBase + (videoSource - 1);

            var events = session.Events;
            ATLAS.SessionEvent startEvt = null;
            ATLAS.SessionEvent stopEvt = null;

            // iterate over tags
            for (var i = 0; i < events.Count; ++i)
            {
                startEvt = (ATLAS.SessionEvent)events[i];

                if (startEvt.Id != startTag)
                {
                    continue;
                }

                // found matching start event, fill video sync table
                var str = startEvt.Status;

                // parse offset
                var index = str.IndexOf(" ");
                str = str.Substring(0, index);
                // The clip offset is the number before the first space of the start event's
                // status, times 1000: status "1.5 ..." gives 1500.
                var timeOffset = double.Parse(str) * 1000;

                // Searching from i puts the stop at or after the start; only the first matching
                // stop is used.
                for (var j = i; j < events.Count; ++j)
                {
                    stopEvt = (ATLAS.SessionEvent)events[j];

                    if (stopEvt.Id != stopTag)
                    {
                        continue;
                    }

                    // parse filename
                    string fileName;
                    var filenameProp = string.Empty;
                    var filename = stopEvt.Description;

                    // Text after the last colon of the stop description is a name pattern; without
                    // a colon filenameProp stays empty and no clip is added.
                    var fileSz = filename.LastIndexOf(":");
                    if (fileSz >= 0)
                    {
                        fileName = filename.Substring(fileSz + 1, filename.Length - fileSz - 1);

                        str = stopEvt.Status;
                        index = str.IndexOf(" ");
                        str = str.Substring(0, index);
                        var fileIndex = int.Parse(str);

                        // The run from the first to the last "x" becomes the stop status's leading
                        // number, zero-padded to the run's width: "cam_xxxx.wmv" with status "12
                        // ..." gives zeroLength 4, format "D4" and "cam_0012.wmv".
                        var zeroIndex = fileName.IndexOf("x");
                        var zeroIndexOf = fileName.LastIndexOf("x");
                        var zeroLength = zeroIndexOf - zeroIndex + 1;

                        var fileFormat = "D" + zeroLength;

                        filenameProp = fileName.Substring(0, zeroIndex) + fileIndex.ToString(fileFormat) + 
                            fileName.Substring(zeroIndexOf + 1, fileName.Length - zeroIndexOf - 1);
                    }

                    if (filenameProp.Length <= 0)
                    {
                        break;
                    }

                    var clip = new VideoClip(startEvt.Time, stopEvt.Time, filenameProp, timeOffset);
                    streams.Add(clip);

                    break;
                }
            }

            if (startEvt != null)
            {
                Marshal.FinalReleaseComObject(startEvt);
            }

            if (stopEvt != null)
            {
                Marshal.FinalReleaseComObject(stopEvt);
            }

            Marshal.FinalReleaseComObject(events);
        }

        private bool DoesDisplayExist(string displayName, ATLAS.Displays displays)
        {
            // Names are compared exactly with string equality.
            return displays.Count > 0 && displays.Cast<ATLAS.Display>().Any(atlasDisplay => atlasDisplay.Name == displayName);
        }
        #endregion

        #region Event-Handlers

        private void Atlas_OnExit()
        {
            // displayConnected then being false lets a later resize connect again.
            DisconnectDisplay();
        }

        private void Atlas_OnSessionLoaded(int layer, string path)
        {
            // The layer and path arguments are unused; a load in any layer triggers a connect
            // attempt on the active layer.
            if (!sessionConnected)
            {
                ConnectSession();
            }
        }

        private void Atlas_OnSessionClosed(int layer, string path)
        {
            // A session closed in any layer disconnects.
            DisconnectSession();
        }

        private void Timebase_OnNewCursor()
        {
            // Cursor moves from ATLAS reposition the player, except while the video drives the
            // cursor and except the one move caused by a player seek; ignoreNextPos stops the
            // player's resulting position event from moving the cursor back.
            if (!videoDrivingAtlas && !ignoreNextTimeBase)
            {
                ignoreNextPos = true;
                UpdateMediaPlayerPosition();
            }
            ignoreNextTimeBase = false;
        }

        private void TimerDefaultTick(object sender, EventArgs e)
        {
            // Retries the session link on each tick while attached to ATLAS without a session.
            if ((!sessionConnected) && (atlas != null))
            {
                ConnectSession();
            }

            // Only playing or scanning forward moves the cursor.
            if ((MediaPlayer.playState != WMPLib.WMPPlayState.wmppsPlaying) &&
                (MediaPlayer.playState != WMPLib.WMPPlayState.wmppsScanForward))
            {
                return;
            }

            if (!sessionConnected)
            {
                return;
            }

            double pos;
            if (videoSource == 0)
            {
                // Example: session start 5e9, player at 2.5 s, playOffset 0.5 gives 5e9 + 3.0 ×
                // 1e9 = 8e9. In clip mode the clip's start and offset replace the session start.
                pos = session.StartTime +
                          (MediaPlayer.Ctlcontrols.currentPosition + playOffset) * NanoSecConv;
            }
            else
            {
                pos = fileStart + fileTimeOffset +
                          (MediaPlayer.Ctlcontrols.currentPosition + playOffset) * NanoSecConv;
            }

            // Positions outside the session are dropped, not clamped.
            if (pos < session.StartTime || pos > session.EndTime)
            {
                return;
            }

            // ignoreNextTimeBase is not needed here: videoDrivingAtlas is true during play, so the
            // resulting cursor event is ignored anyway.
            timebase.Goto(pos);

            timebase.Refresh();
        }

        /// <summary>
        /// Playing or scanning forward hands control to the video; every other state hands it back
        /// to ATLAS.
        /// </summary>
        private void MediaPlayerPlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            switch (e.newState)
            {
                case 1:
                    videoDrivingAtlas = false;
                    // State 1 is stopped, and in clip mode clearing the URL unloads the media. States 3 and 4
                    // are playing and scan-forward.
                    if (videoSource != 0)
                    {
                        MediaPlayer.URL = null;
                    }
                    break;
                case 2:
                    videoDrivingAtlas = false;
                    break;
                case 3:
                    // The first play after media is loaded is paused at once so the new media
                    // waits and ATLAS keeps control; later plays let the video drive.
                    if (startupPause)
                    {
                        startupPause = false;
                        MediaPlayer.Ctlcontrols.pause();
                        videoDrivingAtlas = false;
                    }
                    else
                    {
                        videoDrivingAtlas = true;
                    }
                    break;
                case 4:
                    // Same rule as playing, for scan-forward.
                    if (startupPause)
                    {
                        startupPause = false;
                        MediaPlayer.Ctlcontrols.pause();
                        videoDrivingAtlas = false;
                    }
                    else
                    {
                        videoDrivingAtlas = true;
                    }
                    break;
                default:
                    videoDrivingAtlas = false;
                    break;
            }
        }

        /// <summary>
        /// A seek made in the player moves the ATLAS cursor to the matching time, computed as in
        /// TimerDefaultTick; ignoreNextTimeBase marks the resulting cursor event so it does not
        /// move the player again.
        /// </summary>
        private void MediaPlayerPositionChange(object sender, AxWMPLib._WMPOCXEvents_PositionChangeEvent e)
        {
            // check for user dragging progress slider
            if (sessionConnected && !ignoreNextPos)
            {
                double pos;
                if (videoSource == 0)
                {
                    pos = session.StartTime +
                          (MediaPlayer.Ctlcontrols.currentPosition + playOffset) * NanoSecConv;
                }
                else
                {
                    pos = fileStart + fileTimeOffset +
                          (MediaPlayer.Ctlcontrols.currentPosition + playOffset) * NanoSecConv;
                }

                if (pos >= session.StartTime && pos <= session.EndTime)
                {
                    ignoreNextTimeBase = true;
                    timebase.Goto(pos);
                    timebase.Refresh();
                }
            }

            // Cleared on every event, so only the single event after a cursor move is skipped.
            ignoreNextPos = false;
        }

        /// <summary>
        /// Update media control and move the slider based on the global cursor position
        /// </summary>
        private void UpdateMediaPlayerPosition()
        {
            if (timebase == null || session == null)
            {
                return;
            }

            double position;
            if (videoSource == 0)
            {
                // Example: cursor 8e9, session start 5e9, playOffset 0.5 gives 8e9 − 5e9 − 0.5e9 =
                // 2.5e9, so the player goes to 2.5 s; a cursor before the video's start puts it at
                // 0.
                position = timebase.CursorTime - session.StartTime - (playOffset * NanoSecConv);
                if (position < 0)
                {
                    position = 0;
                }

                MediaPlayer.Ctlcontrols.currentPosition = position / NanoSecConv;
            }
            else
            {
                filename = string.Empty;
                fileStart = 0;
                fileTimeOffset = 0;

                // get stream id
                var time = timebase.CursorTime - (playOffset * NanoSecConv);

                // No break: when clips overlap at this time the last matching one wins; when none
                // matches, filename stays empty.
                foreach (VideoClip cl in streams)
                {
                    if ((cl.StartTime <= time - cl.Offset) && (cl.StopTime >= time - cl.Offset))
                    {
                        filename = streamBaseDirectory + "\\" + cl.FileName;

                        // A missing file is reported only when its path differs from the last one
                        // reported, and is then not loaded; its start and offset are still taken.
                        if (!File.Exists(filename) && filename != lastFilenameNotfound)
                        {
                            lastFilenameNotfound = filename;
                            MessageBox.Show("Could not locate video file : " + filename, @"Error");
                            filename = string.Empty;
                        }

                        fileStart = cl.StartTime;
                        fileTimeOffset = cl.Offset;
                    }
                }

                // The URL changes only when the clip changes, so moving within one clip only
                // seeks; a new URL arms startupPause, and an empty one stops the player.
                if (MediaPlayer.URL != filename)
                {
                    startupPause = true;
                    MediaPlayer.settings.autoStart = true;
                    MediaPlayer.URL = filename;
                    if (filename.Length == 0)
                    {
                        MediaPlayer.Ctlcontrols.stop();
                    }
                }

                // Example: time 12e9, clip start 10e9 and offset 0.5e9 give 1.5e9, which is 1.5 s
                // into the clip.
                position = time - fileStart - fileTimeOffset;

                MediaPlayer.Ctlcontrols.currentPosition = position / NanoSecConv;
                // Player controls are enabled only while a clip is loaded.
                MediaPlayer.Ctlenabled = MediaPlayer.URL.Length > 0;
            }
        }

        private void VideoControlHandleDestroyed(object sender, EventArgs e)
        {
            DisconnectDisplay();
        }

        private void VideoControlSizeChanged(object sender, EventArgs e)
        {
            // Connects at most once, and only when the control has a size and the host title
            // yields a display name.
            if (displayConnected)
            {
                return;
            }

            if (Size.Height <= 0 || Size.Width <= 0)
            {
                return;
            }

            var displayName = GetDisplayName();
            if (string.IsNullOrEmpty(displayName))
            {
                return;
            }

            // Waits 500 ms on a worker thread; RunWorkerCompleted comes back on the UI thread it
            // was started from, so ConnectDisplay runs there. Several resizes may start several
            // workers; once one connects, the displayConnected check makes the rest return.
            var bw = new BackgroundWorker();
            bw.DoWork += ((s, ee) => { Thread.Sleep(500); });
            bw.RunWorkerCompleted += ((s, ee) => { ConnectDisplay(); });
            bw.RunWorkerAsync();
        }

        private void VideoControlMove(object sender, EventArgs e)
        {
            // Wired to moves of both the control and the player; redraws the control.
            Refresh();
        }

        private void ButtonSettingsClick(object sender, EventArgs e)
        {
            var dialog = new SettingsDlg(GetDisplayName());
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // startupPause follows the current state: if playback was paused, newly loaded
                // media pauses on its first play; if it was playing, it keeps playing.
                startupPause = (MediaPlayer.playState == WMPLib.WMPPlayState.wmppsPaused);
                LoadLatestProperties();
            }
        }
        #endregion
    }
}
