namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// When a function is calculated: at its inputs' samples, or at a fixed rate in hertz.
    /// </summary>
    public enum CalculationMode
    {
        Realtime,
        RateHertz
    }
}
