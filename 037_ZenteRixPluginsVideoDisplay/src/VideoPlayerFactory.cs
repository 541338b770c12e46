/*
 * Builds video player view models by joining services captured once at construction with context
 * menu items and player settings supplied on each call. Because the module registers it as a
 * single instance, every player receives the same eight service references. Each call to
 * GetVideoPlayerViewModel constructs a new VideoPlayerViewModel, and the factory keeps no
 * reference to the players it returns.
 */
using System.Collections.Generic;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.VideoDisplay.Helpers;
using ZenteRix.Plugins.VideoDisplay.Interfaces;
using ZenteRix.Plugins.VideoDisplay.ViewModel;

namespace ZenteRix.Plugins.VideoDisplay
{
	class VideoPlayerFactory : IVideoPlayerFactory
	{
		#region Fields

		private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
		private readonly IDialogProvider dialogProvider;
		private readonly ISessionService sessionService;
		private readonly ISignalBus signalBus;
		private readonly ILogger logger;
		private readonly IFileSystemProvider fileSystemProvider;
		private readonly ISchedulerProvider schedulerProvider;
		private readonly IContextMenuManager contextMenuManager;

		#endregion

		#region Constructor

		public VideoPlayerFactory(IDispatcherSchedulerProvider dispatcherSchedulerProvider,
			IDialogProvider dialogProvider,
			ISessionService sessionService,
			ISignalBus signalBus,
			ILogger logger,
			IFileSystemProvider fileSystemProvider,
			ISchedulerProvider schedulerProvider, 
			IContextMenuManager contextMenuManager)
		{
			this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
			this.dialogProvider = dialogProvider;
			this.sessionService = sessionService;
			this.signalBus = signalBus;
			this.logger = logger;
			this.fileSystemProvider = fileSystemProvider;
			this.schedulerProvider = schedulerProvider;
			this.contextMenuManager = contextMenuManager;
		}
		#endregion

		#region IVideoPlayerFactory impl

		public IVideoPlayerViewModel GetVideoPlayerViewModel(IEnumerable<IContextMenuItemViewModel> contextMenuItems,
			VideoPlayerSetting videoPlayerSetting)
		{
			// Arguments are passed positionally, so this order must match VideoPlayerViewModel's
			// constructor parameters.
			return new VideoPlayerViewModel(this.dispatcherSchedulerProvider, this.dialogProvider, this.sessionService, this.signalBus, this.logger,
				this.fileSystemProvider, this.schedulerProvider, this.contextMenuManager, contextMenuItems, videoPlayerSetting);
		}
		#endregion
	}
}
