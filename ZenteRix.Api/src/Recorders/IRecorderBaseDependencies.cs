using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// The services every recorder takes.
    /// </summary>
    public interface IRecorderBaseDependencies
    {
        ISchedulerProvider SchedulerProvider { get; }

        IRecorderConfigurationService RecorderConfigurationService { get; }

        ISignalBus SignalBus { get; }
    }
}
