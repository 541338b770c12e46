using ZenteRix.Api;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Properties;

namespace ZenteRix.Host.ViewModels
{
    /// <summary>
    /// The splash screen's text: the product version, and the start-up status, which begins as the
    /// initialising message for the product.
    /// </summary>
    internal sealed class SplashScreenViewModel : ViewModelBase, ISplashScreenViewModel
    {
        private string statusMessage;
        private string version;

        public SplashScreenViewModel(IAssemblyInfoProvider assemblyInfoProvider)
        {
            version = string.Format(Resources.AtlasProductVersionText, assemblyInfoProvider.GetVersion());
            statusMessage = string.Format(Resources.SplashScreenInitialStatusText, assemblyInfoProvider.GetProductName());
        }

        public string StatusMessage
        {
            get => statusMessage;
            set => SetProperty(ref statusMessage, value);
        }

        public string Version
        {
            get => version;
            set => SetProperty(ref version, value);
        }
    }
}
