namespace MELRONIX.DataPlatforms.Contracts.Specification.Entities
{
    /// <summary>
    /// Engineering value of raw x: (C1 x² + C2 x + C3) / (C4 x² + C5 x + C6); the defaults leave x
    /// as it is.
    /// </summary>
    public class RationalConversionInfo : IBaseConversionInfo
    {
        public string Name { get; init; }

        public string Units { get; init; } = string.Empty;

        public string FormatString { get; init; } = string.Empty;

        public double C1 { get; init; }

        public double C2 { get; init; } = 1;

        public double C3 { get; init; }

        public double C4 { get; init; }

        public double C5 { get; init; }

        public double C6 { get; init; } = 1;
    }
}
