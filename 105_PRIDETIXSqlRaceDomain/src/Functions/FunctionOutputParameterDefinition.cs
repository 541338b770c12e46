namespace PRIDETIX.SqlRace.Domain.Functions
{
    using System;
    using PRIDETIX.SqlRace.Enumerators;

    /// <summary>
    ///     A class to describe a function output parameter
    /// </summary>
    [Serializable]
    public sealed class FunctionOutputParameterDefinition
    {
        /// <summary>
        /// Marked NonSerialized, so a deserialized copy does not carry this value over; on .NET the
        /// field is left as Guid.Empty because no initializer runs during deserialization.
        /// </summary>
        [NonSerialized]
        private readonly Guid instanceId = Guid.NewGuid();

        /// <summary>
        ///     Gets or sets the application name.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        ///     Gets or sets offset in bits from LSB
        /// </summary>
        public short BitShift { get; set; }

        /// <summary>
        ///     Gets or sets the byte order of the parameter
        /// </summary>
        public ByteOrderType ByteOrder { get; set; }

        /// <summary>
        ///     Name of the conversion function to apply to the data prior to display.
        /// </summary>
        public string ConversionFunctionName { get; set; }

        /// <summary>
        ///     Gets or sets bit mask for data
        /// </summary>
        public uint DataBitMask { get; set; }

        /// <summary>
        ///     A short description of the function output parameter.
        /// </summary>
        /// <value>
        ///     A <see cref="System.String" /> containing a short description of the function output parameter.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        ///     Gets or sets bit mask for error
        /// </summary>
        public uint ErrorBitMask { get; set; }

        /// <summary>
        ///     Gets or sets the format.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        ///     A Format override string.
        /// </summary>
        /// <value>
        ///     An optional <see cref="System.String" /> specifying a format conversion to be performed on the stored value to
        ///     enable it to represent the correct value. Functions output parameters should always satisfy the {x:Ex} formatting
        ///     standard, however  not all input data parameters are necessarily capable of representing that value precisely or
        ///     accurately, and this setting may be used to adjust the value before storage. An example of where this is useful
        ///     is where linearly sourced parameters can only represent a subset of exponential values. For instance, a linear
        ///     double parameter in track dynamics can represent a speed of 2.225073858507203E-308 metres per second; however, it
        ///     cannot represent a speed of 5.2E-320, which is better represented by this class as a value of 5. Specifying a
        ///     FormatOverride of "{0:F0}" converts the value from 5.2E-320 to 5, and the resulting value can then be
        ///     successfully stored by the linear column store. Specifying FormatOverride will only adjust the representation of
        ///     the output parameter, not its value, displayed values will be unaffected.
        /// </value>
        public string FormatOverride { get; set; }

        /// <summary>
        ///     The unique identifier of the function output parameter
        /// </summary>
        /// <value>
        ///     The unique identifier of the function output parameter.
        /// </value>
        public string Identifier
        {
            // Joins Name and ApplicationName with a colon, e.g. "Speed" in "Functions" gives
            // "Speed:Functions". A null part becomes empty, so a null ApplicationName gives
            // "Speed:". Changing either property changes the identifier that
            // FunctionOutputProvider and FunctionPdaCache use as a key.
            get { return Name + ":" + ApplicationName; }
        }

        /// <summary>
        ///     The globally unique identifier of the function output parameter.
        /// </summary>
        /// <value>
        ///     The <see cref="T:System.Guid" /> that is an identifier of a particular session object instance.
        /// </value>
        public Guid InstanceIdentifier
        {
            // Unlike Identifier, this is fixed per object instance, so two definitions with equal
            // Name and ApplicationName still have different values here.
            get { return instanceId; }
        }

        /// <summary>
        ///     Gets or sets the maximum value.
        /// </summary>
        public string MaximumValue { get; set; }

        /// <summary>
        ///     Gets or sets the minimum value.
        /// </summary>
        public string MinimumValue { get; set; }

        /// <summary>
        ///     The Name of the function output parameter
        /// </summary>
        /// <value>
        ///     The Name of the function output parameter.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets and sets the value applied to the raw parameter, before any conversion factor
        /// </summary>
        public double OffsetValue { get; set; }

        /// <summary>
        ///     Whether to show this parameter in the Data Product Administrator - Defaults to true.
        /// </summary>
        public bool ShowInBrowser { get; set; }

        /// <summary>
        ///     Gets or sets the units.
        /// </summary>
        public string Units { get; set; }

        /// <summary>
        ///     Gets or sets the warning maximum value.
        /// </summary>
        public double WarningMaximumValue { get; set; }

        /// <summary>
        ///     Gets or sets the warning minimum value.
        /// </summary>
        public double WarningMinimumValue { get; set; }

        /// <summary>
        ///     Creates an instance of the <see cref="FunctionOutputParameterDefinition" /> class
        /// </summary>
        /// <param name="name">Default name of parameter.</param>
        /// <returns>A new instance of the <see cref="FunctionOutputParameterDefinition" /> class.</returns>
        /// <remarks>
        ///     The returned instance has its <see cref="ApplicationName" /> and <see cref="ShowInBrowser" /> property values
        ///     preset.
        ///     Modify the returned instance's property values to use this class.
        /// </remarks>
        public static FunctionOutputParameterDefinition Create(string name)
        {
            // Only ShowInBrowser and ApplicationName are preset. Numeric fields such as the masks,
            // offset and warning limits keep their defaults of zero, and the string fields stay
            // null.
            return new FunctionOutputParameterDefinition
                   {
                       Name = name,
                       ShowInBrowser = true,
                       ApplicationName = "Functions"
                   };
        }

        /// <summary>
        ///     Creates an instance of the <see cref="FunctionOutputParameterDefinition" /> class.
        /// </summary>
        /// <param name="name">The name of the function output parameter.</param>
        /// <param name="applicationGroup">
        ///     The application group in which this function output parameter will reside. If null, white or
        ///     empty; then "Functions" will be used.
        /// </param>
        /// <param name="description">
        ///     The description for the function output parameter. Can contain metadata which is used by the
        ///     Data Product browser when determining whether to display the function output parameter.
        /// </param>
        /// <returns>A new instance of the <see cref="FunctionOutputParameterDefinition" /> class.</returns>
        public static FunctionOutputParameterDefinition Create(string name, string applicationGroup,
            string description)
        {
            // Whitespace-only groups are treated like null, so "  " also falls back to "Functions"
            // rather than being stored as given.
            if (string.IsNullOrWhiteSpace(applicationGroup))
            {
                applicationGroup = "Functions";
            }

            // Unlike the single-argument overload, this one also sets Description. Both overloads
            // set ShowInBrowser to true.
            return new FunctionOutputParameterDefinition
                   {
                       Description = description,
                       Name = name,
                       ApplicationName = applicationGroup,
                       ShowInBrowser = true
                   };
        }
    }
}
