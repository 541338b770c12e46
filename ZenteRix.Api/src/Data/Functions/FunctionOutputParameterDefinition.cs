namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// An output parameter of a function: its name and application group, description, raw value layout, display
    /// format, range and warning limits, units, and whether the parameter browser shows it.
    /// </summary>
    public sealed class FunctionOutputParameterDefinition : IFunctionOutputParameterDefinition
    {
        public FunctionOutputParameterDefinition(string name, string applicationName, string description, short bitShift,
            ByteOrderType? byteOrder, string conversionFunctionName, uint dataBitMask, uint? errorBitMask, string formatOverride,
            string format, string maximumValue, string minimumValue, double offsetValue, bool showInBrowser, string units,
            double? warningMaximumValue, double? warningMinimumValue)
        {
            Name = name;
            ApplicationName = applicationName;
            Description = description;
            BitShift = bitShift;
            ByteOrder = byteOrder;
            ConversionFunctionName = conversionFunctionName;
            DataBitMask = dataBitMask;
            ErrorBitMask = errorBitMask;
            FormatOverride = formatOverride;
            Format = format;
            MaximumValue = maximumValue;
            MinimumValue = minimumValue;
            OffsetValue = offsetValue;
            ShowInBrowser = showInBrowser;
            Units = units;
            WarningMaximumValue = warningMaximumValue;
            WarningMinimumValue = warningMinimumValue;
        }

        public string Name { get; set; }

        /// <summary>
        /// The identifier of the output parameter: its name in its application group ("name:application").
        /// </summary>
        public string Identifier => $"{Name}:{ApplicationName}";

        public string ApplicationName { get; }

        public string Description { get; set; }

        public short BitShift { get; }

        /// <summary>
        /// The byte order; null for the default.
        /// </summary>
        public ByteOrderType? ByteOrder { get; }

        public string ConversionFunctionName { get; }

        public uint DataBitMask { get; }

        public uint? ErrorBitMask { get; }

        public string FormatOverride { get; set; }

        public string Format { get; set; }

        public string MaximumValue { get; set; }

        public string MinimumValue { get; set; }

        public double OffsetValue { get; }

        public bool ShowInBrowser { get; }

        public string Units { get; set; }

        public double? WarningMaximumValue { get; set; }

        public double? WarningMinimumValue { get; set; }
    }
}
