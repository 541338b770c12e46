using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Client.Presentation.Data.Parameters
{
    /// <summary>
    /// <see cref="IEosStatistic"/>: a parameter's value at the end of the straight in a lap.
    /// </summary>
    public sealed class EosStatistic : IEosStatistic
    {
        public EosStatistic(ILap lap, double? eosValue)
        {
            Lap = lap;
            EosValue = eosValue;
        }

        public ILap Lap { get; }

        public double? EosValue { get; }
    }
}
