/*
 * Hosts a display that holds one or more video players, keeps their settings in a list stored on
 * the display under one key, and forwards session data-point changes to every player. On
 * initialisation the menu command is built first, then players are rebuilt from the stored list,
 * or one default player is created and saved. Adding, dropping files and closing players keep the
 * VideoPlayers collection and the stored settings list in the same order, because removal uses one
 * index for both. Moving a player's video position sets the primary composite session's point, and
 * turning data retrieval off pauses every player.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Diagnostics;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Input;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.VideoDisplay.Helpers;
using ZenteRix.Plugins.VideoDisplay.Input;
using ZenteRix.Plugins.VideoDisplay.Interfaces;
using ZenteRix.Plugins.VideoDisplay.Model;
using ZenteRix.Plugins.VideoDisplay.Properties;
using ZenteRix.Plugins.VideoDisplay.View;

namespace ZenteRix.Plugins.VideoDisplay.ViewModel
{
    /// <summary>
    /// MEF exports this as a display view model, and the NonShared policy gives each import its own
    /// instance, so every display has its own players and key handling.
    /// </summary>
    [Export(typeof(IDisplayViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class VideoDisplayViewModel :
        DisplayViewModelBase,
        IVideoDisplayViewModel,
        IKeyHandlingSupported
    {
        /// <summary>
        /// Sentinel compared with the display's background colour property; when they match, the
        /// getter falls back to black.
        /// </summary>
        private const string None = "none";
        //Setting key for video players settings in display
        private const string VideoSettingsKey = "VideoSettingsKey";
        /// <summary>
        /// Used both to build this display's context menu and, through
        /// GetContextMenuItemsForDisplay, the menu handed to each new player.
        /// </summary>
        private readonly IContextMenuManager contextMenuManager;
        private readonly IKeyHandlingService keyHandlingService;

        private readonly IVideoPlayerFactory videoPlayerFactory;

        public VideoDisplayViewModel(
            IVideoPlayerFactory videoPlayerFactory,
            IParameterSetProviderCacheService parameterSetProviderCacheService,
            IParameterPropertiesController parameterPropertiesController,
            IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
            IDisplayPropertiesController displayPropertiesController,
            IKeyHandlingServiceFactory keyHandlingServiceFactory,
            IShutdownProcessRegistry shutdownProcessRegistry,
            IActiveDisplayManager activeDisplayManager,
            IParameterSetProvider parameterSetProvider,
            IContextMenuManager contextMenuManager,
            IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            IWorkbookService workbookService,
            IDialogProvider dialogProvider,
            ISessionService sessionService,
            IAtlasMetrics metrics,
            ISignalBus signalBus,
            ILogger logger)
            : base(
                logger,
                signalBus,
                metrics,
                atlasEnvironmentInfoProvider,
                dialogProvider,
                contextMenuManager,
                shutdownProcessRegistry,
                activeDisplayManager,
                dispatcherSchedulerProvider,
                sessionService,
                workbookService,
                displayPropertiesController,
                parameterSetProvider,
                parameterSetProviderCacheService,
                parameterPropertiesController)
        {
            this.contextMenuManager = contextMenuManager;
            this.videoPlayerFactory = videoPlayerFactory;
            VideoPlayers = new ObservableCollection<IVideoPlayerViewModel>();
            // Created per instance identifier so the hot key handler below can tell which display
            // a key press was meant for.
            keyHandlingService = keyHandlingServiceFactory.Create(InstanceIdentifier);
            RegisterApplicationHotKeys();
        }
        
        public ICommand AddVideoPlayerMenuCommand { get; private set; }

        public override AtlasColor BackgroundColor
        {
            get
            {
                // When a colour string other than the sentinel is stored, it is turned into an
                // AtlasColor and also written back through the setter before being returned.
                if (DisplayBackgroundColor != None)
                {
                    return BackgroundColor = new AtlasColor(DisplayBackgroundColor);
                }
                return GetPropertyValue(AtlasColors.Black);
            }
            set
            {
                SetPropertyValue(GetPropertyValue(AtlasColors.Black), value);
            }
        }

        private string DisplayBackgroundColor => GetPropertyValue<string>(None);

        public override string DisplayPropertiesViewName => Resources.DisplayPropertiesViewName;

        public override bool ShouldRetrieveData
        {
            get { return base.ShouldRetrieveData; }

            // Acts only on a real change; switching retrieval off pauses each player, while
            // switching it on does not resume any of them.
            set
            {
                if (base.ShouldRetrieveData != value)
                {
                    base.ShouldRetrieveData = value;
                    if (!base.ShouldRetrieveData)
                    {
                        foreach (var videoPlayer in VideoPlayers)
                        {
                            videoPlayer.PauseVideo();
                        }
                    }
                }
            }
        }

        public StackOrientation StackOrientation
        {
            get { return GetPropertyValue(StackOrientation.Horizontal); }
            set { SetPropertyValue(StackOrientation, value); }
        }

        public ObservableCollection<IVideoPlayerViewModel> VideoPlayers { get; set; }

        protected sealed override List<IContextMenuItemViewModel> GetContextMenuItemsForDisplay()
        {
            // Add Video Player comes first, then the keyboard shortcut items, then the base
            // display's items.
            var menus = new List<IContextMenuItemViewModel>
            {
                contextMenuManager.CreateMenuItem("Add Video Player", false, AddVideoPlayerMenuCommand)
            };
            menus.AddRange(GetContextMenuKeyboardShortcutsItemsForDisplay());
            menus.AddRange(base.GetContextMenuItemsForDisplay());
            return menus;
        }

        /// <summary>
        /// Forwards a data point change of the composite session to every video player.
        /// </summary>
        protected override void OnDataPointChanged(ICompositeSessionController session)
        {
            // Neither the base class nor the players see the change unless retrieval is on and the
            // container has a primary composite session; a null container also skips it.
            if (!ShouldDisplayProcessingExecute(CompositeSessionContainerController))
            {
                return;
            }
            base.OnDataPointChanged(session);
            foreach (var videoPlayer in VideoPlayers)
            {
                videoPlayer.DataPointChanged(session);
            }
        }

        #region Base Class overrides

        protected sealed override void OnDisposeManagedResources()
        {
            // The key handling service is disposed first so no hot key can reach a player being
            // torn down; the players are then disposed and the list cleared before base cleanup.
            keyHandlingService.Dispose();
            foreach (var videoPlayer in VideoPlayers)
            {
                videoPlayer.Dispose();
            }

            VideoPlayers.Clear();
            base.OnDisposeManagedResources();
        }

        protected sealed override void OnInitialised()
        {
            base.OnInitialised();
            // Commands and players are created only after base initialisation, so Display and the
            // menu command are ready before the first player asks for its menu.
            InitialiseDisplay();
        }

        #endregion

        /// <summary>
        /// With appendModel false the setting is assumed to be in the stored list already, as when
        /// players are rebuilt at start-up, so it is not added a second time.
        /// </summary>
        internal IVideoPlayerViewModel AddNewVideoPlayer(VideoPlayerSetting videoPlayerSetting = default, bool appendModel = true)
        {
            var videoPlayerViewModel = CreateNewVideoPlayer(videoPlayerSetting);
            VideoPlayers.Add(videoPlayerViewModel);
            if (appendModel)
            {
                AddDisplayVideoPlayersSettings(videoPlayerSetting);
            }

            //Apply settings after event listeners are in place
            videoPlayerViewModel.UpdateSettings(videoPlayerSetting);
            return videoPlayerViewModel;
        }

        /// <summary>
        /// Skips the work once Display is null, which happens after disposal.
        /// </summary>
        private void AddDisplayVideoPlayersSettings(VideoPlayerSetting setting)
        {
            if (Display == null)
            {
                //Already disposed
                return;
            }
            // An existing list gets the setting appended, with a null setting replaced by a
            // default one, and the same list is written back; with no stored list a new one-item
            // list is saved.
            if (Display.TryGetValue<IList<VideoPlayerSetting>>(VideoSettingsKey, out var currentPlayersSetting))
            {
                currentPlayersSetting.Add(setting ?? new VideoPlayerSetting());
                //Force save
                SaveVideoPlayersSettings(currentPlayersSetting);
            }
            else
            {
                //Force save
                SaveVideoPlayersSettings(new List<VideoPlayerSetting>() { setting });
            }
        }

        private IVideoPlayerViewModel CreateNewVideoPlayer(VideoPlayerSetting videoPlayerSetting)
        {
            // Each player receives the display's full context menu, which includes
            // AddVideoPlayerMenuCommand, so that command must exist before any player is made.
            var newVideoPlayerViewModel = videoPlayerFactory.GetVideoPlayerViewModel(GetContextMenuItemsForDisplay(), videoPlayerSetting);
            newVideoPlayerViewModel.OnVideoPositionChange += VideoPlayerViewModelOnVideoPositionChange;
            newVideoPlayerViewModel.OnDropFiles += VideoPlayerViewModelOnDropFiles;
            newVideoPlayerViewModel.OnClose += VideoPlayerViewModelOnOnClose;
            return newVideoPlayerViewModel;
        }

        private void InitialiseCommands()
        {
            // A player added from the menu always starts from default settings and is appended to
            // the stored list.
            AddVideoPlayerMenuCommand = new DelegateCommand(() => { AddNewVideoPlayer(new VideoPlayerSetting(), true);});
        }

        private void InitialiseDisplay()
        {
            InitialiseCommands();
            // Saved players are rebuilt in stored order, which keeps each player's index equal to
            // its setting's index for later removal.
            var playersSettings = ReadDisplayVideoPlayersSettings();
            if (playersSettings != null && playersSettings.Any())
            {
                foreach (var setting in playersSettings)
                {
                    AddNewVideoPlayer(setting, false);
                }
            }
            else
            {
                // With no saved settings the display still shows one empty player, and its default
                // setting is stored.
                AddNewVideoPlayer(new VideoPlayerSetting(), true);
            }
        }

        private void LaunchDisplayProperties(object sender, KeyInputInfo keyInputInfo)
        {
            // The service can pass on presses meant for other displays, so only a press tagged
            // with this instance's identifier opens the properties.
            if (keyInputInfo.ViewModelId == InstanceIdentifier)
            {
                DisplayPropertiesController.ShowDisplayProperties(DisplayPropertiesViewName);
            }
        }

        private IList<VideoPlayerSetting> ReadDisplayVideoPlayersSettings()
        {
            // Returns whatever TryGetValue leaves in the out value; the caller treats null or an
            // empty list as no saved players.
            Display.TryGetValue<IList<VideoPlayerSetting>>(VideoSettingsKey, out var currentPlayersSetting);
            return currentPlayersSetting;
        }

        private void RegisterApplicationHotKeys()
        {
            keyHandlingService.RegisterKeyInputHandler(InputCommandId.ShowDisplayProperties, LaunchDisplayProperties);
       }

        private void RemoveVideoPlayerSetting(int index)
        {
            if (Display == null)
            {
                //Already disposed
                return;
            }
            if (Display.TryGetValue<IList<VideoPlayerSetting>>(VideoSettingsKey, out var currentPlayersSetting))
            {
                // Changes the stored list in place at the same index the player held in
                // VideoPlayers.
                currentPlayersSetting.RemoveAt(index);
            }
        }

        private void SaveVideoPlayersSettings(IList<VideoPlayerSetting> settings)
        {
            // Each setting's string form is joined with " ; " so one log line shows the whole
            // list.
            Logger.Information("Saving video player settings " + string.Join(" ; ",settings));
            Display.SetValue(VideoSettingsKey, settings);
        }

        private bool ShouldDisplayProcessingExecute(ICompositeSessionContainerController compositeSessionContainerController)
        {
            // The null-conditional lets a missing container count as nothing to process instead of
            // throwing.
            return ShouldRetrieveData && compositeSessionContainerController?.PrimaryCompositeSession != null;
        }

        /// <summary>
        /// Fills empty players in collection order first, then makes a new player for each file
        /// left over. With three players where only the second has no file and two files dropped,
        /// the first file loads into the second player and the second file gets a new player with
        /// its options panel shown.
        /// </summary>
        private void VideoPlayerViewModelOnDropFiles(object sender, VideoFilesEventArgs filePaths)
        {
            int i = 0;
            for (int j = 0; j < VideoPlayers.Count; j++)
            {
                // Stops as soon as every dropped file has been placed.
                if (i >= filePaths.Files.Length)
                {
                    return;
                }
            
                if (VideoPlayers[j].VideoFile == null)
                {
                    VideoPlayers[j].VideoFile = filePaths.Files[i];
                    VideoPlayers[j].LoadMovie();
                    i++;
                }
            }

            // Continues from the first unplaced file, so no file is loaded twice.
            for (; i < filePaths.Files.Length; i++)
            {
                var movieFile = filePaths.Files[i];
                AddNewVideoPlayer(new VideoPlayerSetting {IsOptionsPanelVisible = true, VideoFile = movieFile});
            }
            
        }
        /// <summary>
        /// The sender is cast to the concrete VideoPlayerViewModel, so only that type can raise
        /// this event.
        /// </summary>
        private void VideoPlayerViewModelOnOnClose(object sender, EventArgs e)
        {
            var playerViewModel = (VideoPlayerViewModel) sender;
            // The last remaining player is never removed; its movie is cleared instead, so the
            // display always keeps at least one player.
            if (VideoPlayers.Count == 1)
            {
                playerViewModel.ClearMovie();
            }
            else
            {
                // The using block disposes the closed player after it has been taken out of the
                // collection and its setting removed.
                using (playerViewModel)
                {
                    var index = VideoPlayers.IndexOf(playerViewModel);
                    if (index > -1)
                    {
                        VideoPlayers.Remove(playerViewModel);
                        // The index is read before removal so the matching entry in the stored
                        // settings list can be removed at the same position.
                        RemoveVideoPlayerSetting(index);
                    }
                }
            }
        }

        private void VideoPlayerViewModelOnVideoPositionChange(object sender, long e)
        {
            // The player reports a position relative to the session start, so it is added to
            // StartTime; a start of 1000 and a position of 250 set the point to 1250.
            CompositeSessionContainerController?.PrimaryCompositeSession?.SetPoint(CompositeSessionContainerController.PrimaryCompositeSession.StartTime + e);
        }
    }
}
