using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// Bundles the three services a recorder needs into one constructor argument. Each is stored as
    /// given, with no null check.
    /// </summary>
    public sealed class RecorderBaseDependencies : IRecorderBaseDependencies
    {
        public RecorderBaseDependencies(ISchedulerProvider schedulerProvider, IRecorderConfigurationService recorderConfigurationService, ISignalBus signalBus)
        {
            SchedulerProvider = schedulerProvider;
            RecorderConfigurationService = recorderConfigurationService;
            SignalBus = signalBus;
        }

        public ISchedulerProvider SchedulerProvider { get; }

        public IRecorderConfigurationService RecorderConfigurationService { get; }

        public ISignalBus SignalBus { get; }
    }
}
