using System;
using PRIDETIX.SqlRace.Enumerators;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// How a function is evaluated: at each input sample, at the highest input rate, or at a fixed
    /// frequency in Hz.
    /// </summary>
    [Serializable]
    public sealed class CalculationModeInfoDefinition : ICalculationModeInfo
    {
        public CalculationModeInfoDefinition()
        {
        }

        public CalculationModeInfoDefinition(CalculationMode mode, double frequency)
        {
            Mode = mode;
            Frequency = frequency;
        }

        public double Frequency { get; set; }

        public CalculationMode Mode { get; set; }
    }
}
