namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// How a function is calculated: its calculation mode, and its rate in hertz where the mode takes one.
    /// </summary>
    public sealed class CalculationModeInfoDefinition
    {
        public CalculationMode Mode { get; set; }

        public double Frequency { get; set; }
    }
}
