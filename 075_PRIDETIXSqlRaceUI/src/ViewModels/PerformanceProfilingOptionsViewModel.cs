/*
 * Lets the user choose a profiling kind and start or stop the static PerformanceProfiler straight
 * from the dialog. Start is available only while the profiler's Running flag is false, and Stop
 * only while it is true. GetSettings returns just the chosen kind, so whether profiling is running
 * is not part of the saved settings.
 */
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.UI.Mvvm;
using System.Windows.Input;

namespace PRIDETIX.SqlRace.UI.ViewModels
{
    internal class PerformanceProfilingOptionsViewModel : DialogViewModelBase<PerformanceProfilingOptionsViewModel>
    {
        private ProfileKind profilingKind;

        public PerformanceProfilingOptionsViewModel(PerformanceProfilingOptions settings)
        {
            // The selection starts at the stored profile kind.
            ProfilingKind = settings.ProfilingKind;
            StartCommand = new RelayCommand(DoProfilingActionStart, () => PerformanceProfiler.Running == false);
            StopCommand = new RelayCommand(DoProfilingActionStop, () => PerformanceProfiler.Running == true);
        }

        public ProfileKind ProfilingKind
        {
            get => profilingKind;
            set
            {
                profilingKind = value;
                OnPropertyChanged(() => ProfilingKind);
                // Revalidates after each change of kind, keeping the error state current.
                ValidateExplicitly();
            }
        }

        public ICommand StartCommand { get; set; }

        public ICommand StopCommand { get; set; }
        /// <summary>
        /// Builds the settings from the property rather than the field, which gives the same value
        /// because the getter returns the field.
        /// </summary>
        public PerformanceProfilingOptions GetSettings() => new (ProfilingKind);

        public void DoProfilingActionStart() => PerformanceProfiler.Start(ProfilingKind);

        public void DoProfilingActionStop() => PerformanceProfiler.Stop();
    }
}
