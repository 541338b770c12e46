/*
 * Edits the unlock list search path. The constructor loads it through the setter, every change
 * notifies and revalidates, and GetSettings wraps the current value in a new RdaSettings.
 */
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.UI.Mvvm;

namespace PRIDETIX.SqlRace.UI.ViewModels
{
    internal class RdaOptionsViewModel : DialogViewModelBase<RdaOptionsViewModel>
    {
        private string unlockListSearchPath;

        public RdaOptionsViewModel(RdaSettings settings)
        {
            UnlockListSearchPath = settings.UnlockListSearchPath;
        }

        public string UnlockListSearchPath
        {
            get => unlockListSearchPath;
            set
            {
                unlockListSearchPath = value;
                OnPropertyChanged(() => UnlockListSearchPath);
                ValidateExplicitly();
            }
        }

        public RdaSettings GetSettings() => new (unlockListSearchPath);
    }
}
