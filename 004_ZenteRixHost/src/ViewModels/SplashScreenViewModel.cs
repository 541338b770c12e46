using System.ComponentModel;
using ZenteRix.Api;
using ZenteRix.Host.Interfaces;
using ZenteRix.Host.Properties;

namespace ZenteRix.Host.ViewModels
{
    /// <summary>
    /// The splash screen's text: the product version, and the start-up status, which begins as the
    /// initialising message for the product.
    /// </summary>
    internal sealed class SplashScreenViewModel : ISplashScreenViewModel, INotifyPropertyChanged
    {
        private string statusMessage;
        private string version;

        public SplashScreenViewModel(IAssemblyInfoProvider assemblyInfoProvider)
        {
            version = string.Format(Resources.AtlasProductVersionText, assemblyInfoProvider.GetVersion());
            statusMessage = string.Format(Resources.SplashScreenInitialStatusText, assemblyInfoProvider.GetProductName());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string StatusMessage
        {
            get => statusMessage;
            set
            {
                statusMessage = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(StatusMessage)));
            }
        }

        public string Version
        {
            get => version;
            set
            {
                version = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Version)));
            }
        }
    }
}
