namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A parameter's end-of-straight value in a lap: its value where the reference parameter reaches the end of the
    /// circuit's main straight; null when the lap has none.
    /// </summary>
    public interface IEosStatistic
    {
        ILap Lap { get; }

        double? EosValue { get; }
    }
}
