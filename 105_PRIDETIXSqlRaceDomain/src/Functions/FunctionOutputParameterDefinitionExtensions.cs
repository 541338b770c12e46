namespace PRIDETIX.SqlRace.Domain.Functions
{
    using PRIDETIX.SqlRace.Enumerators;

    /// <summary>
    ///     Function output parameter definition extensions
    /// </summary>
    public static class FunctionOutputParameterDefinitionExtensions
    {
        /// <summary>
        ///     Assign an application name to the <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        /// <param name="self">The <see cref="FunctionOutputParameterDefinition" /></param>
        /// <param name="applicationName">The application name</param>
        /// <returns>The <see cref="FunctionOutputParameterDefinition" /> with a new application name assigned</returns>
        public static FunctionOutputParameterDefinition ApplicationName(
            this FunctionOutputParameterDefinition self, string applicationName)
        {
            // Each setter changes the instance it is given and returns that same instance, not a
            // copy, so chained calls all act on one object. A null self throws
            // NullReferenceException here.
            self.ApplicationName = applicationName;
            return self;
        }

        /// <summary>
        ///     Set bit shift on <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        public static FunctionOutputParameterDefinition BitShift(this FunctionOutputParameterDefinition self,
            short bitShift)
        {
            // The value is stored as given, with no check against the width of the data, and it
            // may be negative.
            self.BitShift = bitShift;
            return self;
        }

        /// <summary>
        ///     Set byte order on <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        public static FunctionOutputParameterDefinition ByteOrder(this FunctionOutputParameterDefinition self,
            ByteOrderType byteOrder)
        {
            self.ByteOrder = byteOrder;
            return self;
        }

        /// <summary>
        ///     Set conversion function name on <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        public static FunctionOutputParameterDefinition ConversionFunctionName(
            this FunctionOutputParameterDefinition self, string conversionFunctionName)
        {
            self.ConversionFunctionName = conversionFunctionName;
            return self;
        }

        /// <summary>
        ///     Set data bit mask on <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        public static FunctionOutputParameterDefinition DataBitMask(this FunctionOutputParameterDefinition self,
            uint dataBitMask)
        {
            // The mask is stored as given; no check is made that it does not overlap ErrorBitMask.
            self.DataBitMask = dataBitMask;
            return self;
        }

        /// <summary>
        ///     Set error bit mask on <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        public static FunctionOutputParameterDefinition ErrorBitMask(this FunctionOutputParameterDefinition self,
            uint errorBitMask)
        {
            self.ErrorBitMask = errorBitMask;
            return self;
        }

        /// <summary>
        ///     Set a format override on <see cref="FunctionOutputParameterDefinition" />. See <see cref="FormatOverride" />
        /// </summary>
        public static FunctionOutputParameterDefinition FormatOverride(this FunctionOutputParameterDefinition self,
            string formatOverride)
        {
            // Only the override string is stored here; it is not checked as a valid format string
            // at this point.
            self.FormatOverride = formatOverride;
            return self;
        }

        /// <summary>
        ///     Assign a maximum value to the <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        /// <param name="self">The <see cref="FunctionOutputParameterDefinition" /></param>
        /// <param name="maximum">The maximum value</param>
        public static FunctionOutputParameterDefinition MaximumValue(
            this FunctionOutputParameterDefinition self, string maximum)
        {
            // The limits are stored as strings with no parsing, so a value that is not a number,
            // or a minimum above the maximum, is accepted here.
            self.MaximumValue = maximum;
            return self;
        }

        /// <summary>
        ///     Assign an minimum value to the <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        /// <param name="self">The <see cref="FunctionOutputParameterDefinition" /></param>
        /// <param name="minimum">The minimum value</param>
        public static FunctionOutputParameterDefinition MinimumValue(
            this FunctionOutputParameterDefinition self, string minimum)
        {
            self.MinimumValue = minimum;
            return self;
        }

        /// <summary>
        ///     Set offset value on <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        public static FunctionOutputParameterDefinition OffsetValue(this FunctionOutputParameterDefinition self,
            double offsetValue)
        {
            self.OffsetValue = offsetValue;
            return self;
        }

        /// <summary>
        ///     Assign a units to the <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        /// <param name="self">The <see cref="FunctionOutputParameterDefinition" /></param>
        /// <param name="units">The units</param>
        public static FunctionOutputParameterDefinition Units(
            this FunctionOutputParameterDefinition self, string units)
        {
            self.Units = units;
            return self;
        }

        /// <summary>
        ///     Assign a warning maximum value to the <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        /// <param name="self">The <see cref="FunctionOutputParameterDefinition" /></param>
        /// <param name="warningMax">The warning max value</param>
        public static FunctionOutputParameterDefinition WarningMaximumValue(
            this FunctionOutputParameterDefinition self, double warningMax)
        {
            // The warning limits are doubles and are not checked against MinimumValue or
            // MaximumValue, or against each other.
            self.WarningMaximumValue = warningMax;
            return self;
        }

        /// <summary>
        ///     Assign a warning minimum value to the <see cref="FunctionOutputParameterDefinition" />
        /// </summary>
        /// <param name="self">The <see cref="FunctionOutputParameterDefinition" /></param>
        /// <param name="warningMin">The warning minimum value</param>
        public static FunctionOutputParameterDefinition WarningMinimumValue(
            this FunctionOutputParameterDefinition self, double warningMin)
        {
            self.WarningMinimumValue = warningMin;
            return self;
        }
    }
}
