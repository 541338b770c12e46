using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Plugins;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Interfaces.Presentation;

namespace ZenteRix.Host.ViewModels
{
    internal class AboutWindowViewModel : ScopedActiveViewModelBase, IAboutWindowViewModel
    {
        private readonly IAssemblyInfoProvider            assemblyInfoProvider;
        private readonly IAtlasPluginManager              atlasPluginManager;
        private readonly IAtlasPluginViewModelFactory     atlasPluginViewModelFactory;
        private readonly IAtlasEnvironmentInfoProvider    environmentInfoProvider;
        private readonly IClipboardService clipboardService;

        private ICommand closeCommand;
        private ICommand navigateCommand;

        public AboutWindowViewModel(ILogger logger,
                                    IAssemblyInfoProvider assemblyInfoProvider,
                                    IAtlasEnvironmentInfoProvider environmentInfoProvider,
                                    ISessionService sessionService,
                                    IContextMenuManager contextMenuManager,
                                    IAtlasPluginManager atlasPluginManager,
                                    IClipboardService clipboardService,
                                    IAtlasPluginViewModelFactory atlasPluginViewModelFactory)
            : base(logger, null, sessionService, contextMenuManager)
        {
            this.environmentInfoProvider = environmentInfoProvider;
            this.atlasPluginManager = atlasPluginManager;
            this.atlasPluginViewModelFactory = atlasPluginViewModelFactory;
            this.assemblyInfoProvider = assemblyInfoProvider;
            this.clipboardService = clipboardService;

            PluginViewModels = new ObservableCollection<IAtlasPluginViewModel>();
            // InitialisePlugins assigns a new, populated collection to PluginViewModels, so the
            // view binds to that collection and not to the empty one created above.
            InitialisePlugins();

            CopyCommand = new DelegateCommand(ExecuteCopyToClipboard);
        }

        public string AtlasProductVersion => environmentInfoProvider.AtlasBuildVersion;

        public string BackgroundImagePath => @"pack://application:,,,/ZenteRix.Host;component/Resources/Images/ATLAS MA v2.png";

        public ICommand CopyCommand { get; }

        /// <summary>
        /// The view passes the window as the command parameter, so the command closes whichever
        /// IWindow it is given.
        /// </summary>
        public ICommand CloseCommand => closeCommand
                                     ?? (closeCommand = new DelegateCommand<IWindow>(window => window.Close()));

        public string Copyright => assemblyInfoProvider.GetCopyright();

        public string DotNetVersion { get; }

        public IAtlasEnvironmentInfoProvider Environment { get; set; }

        public string IconPath => @"pack://application:,,,/ZenteRix.Host;component/Resources/Images/MetroDark/Atlas10.ico";

        /// <summary>
        /// UseShellExecute must be true for a URL to open through the shell's default handler; with
        /// it false, Process.Start tries to run the address as an executable file.
        /// </summary>
        public ICommand NavigateCommand => navigateCommand
                                        ?? (navigateCommand = new DelegateCommand(() => Process.Start(new ProcessStartInfo(Website) { UseShellExecute = true })));

        public ObservableCollection<IAtlasPluginViewModel> PluginViewModels { get; set; }

        public string ProductName => $"{assemblyInfoProvider.GetProductName()} {Version.Parse(AtlasProductVersion).Major}";

        public string SqlRaceProductVersion => environmentInfoProvider.SQLRaceBuildVersion;

        public string Website => assemblyInfoProvider.GetWebsite();

        void ExecuteCopyToClipboard()
        {
            var stringBuilder = new StringBuilder();

            // Each selected plugin becomes one line of the text. If nothing is selected, an empty
            // string is sent to the clipboard.
            foreach (var plugin in PluginViewModels.Where(p => p.IsSelected).Select(p => p.AtlasPlugin))
                stringBuilder.AppendLine($@"DisplayName: {plugin.DisplayName}, " +
                                        $@"Name: {plugin.Name}, " +
                                        $@"AssemblyVersion: {plugin.AssemblyVersion}, " +
                                        $@"AssemblyFileVersion: {plugin.AssemblyFileVersion}, " +
                                        $@"Identifier: {plugin.Identifier}");

            clipboardService.CopyToClipboard(stringBuilder.ToString());
        }

        private void InitialisePlugins()
        {
            // Plugins are sorted by Name before they are wrapped, so the list order follows plugin
            // names, not load order.
            PluginViewModels = new ObservableCollection<IAtlasPluginViewModel>(atlasPluginManager.GetAllPluginsOfType<IAtlasPlugin>()
                                                                                                .OrderBy(a => a.Name)
                                                                                                .Select(plugin => atlasPluginViewModelFactory.Create(plugin)));
        }
    }
}
