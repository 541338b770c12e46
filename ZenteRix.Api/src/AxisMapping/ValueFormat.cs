namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// How an axis writes its values: the .NET format string and the number of decimal places.
    /// </summary>
    public sealed class ValueFormat
    {
        public ValueFormat(string formatString, int decimalPlaces)
        {
            FormatString = formatString;
            DecimalPlaces = decimalPlaces;
        }

        public string FormatString { get; }

        public int DecimalPlaces { get; }
    }
}
