using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.Alarm.Interfaces;

/// <summary>
/// Store of the parameter set providers that the alarm parameter sets come from.
/// </summary>
internal interface IAlarmParameterSetProviderStore : IStore<IParameterSetProvider>
{
}
