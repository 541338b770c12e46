using PRIDETIX.SqlRace.Enumerators;
using PRIDETIX.SqlRace.Domain.Interfaces;
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Class representing the definition parameter for a Telemetry function
    /// </summary>
    internal class FunctionOutputParameter : IFunctionOutputParameter
    {
        /// <summary>
        /// The definition instance identifier is the only value fixed at construction. Every other
        /// property has a public setter and keeps its language default until a caller assigns it:
        /// the string properties such as Name, Units, Format and ConversionFunctionName start as
        /// null, the limits, masks, bit shift and offset start at zero, ByteOrder starts at its
        /// zero value and ShowInBrowser starts false. A reader that uses an instance before it is
        /// populated therefore sees a zero-width value range and an empty data bit mask. The
        /// argument is stored as given, with no check on it.
        /// </summary>
        public FunctionOutputParameter(Guid functionOutputParameterDefInstanceId)
        {
            // DefinitionInstanceIdentifier has no setter, so this assignment is the only place it
            // is set and it stays the same for the life of the object. Code that tells instances
            // apart by this identifier can rely on it not changing after the object is created.
            DefinitionInstanceIdentifier = functionOutputParameterDefInstanceId;
        }

        #region Properties

        /// <summary>
        /// Gets the application name.
        /// </summary>
        /// <value>The application name.</value>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets the bit shift.
        /// </summary>
        /// <value>The bit shift.</value>
        public short BitShift { get; set; }

        /// <summary>
        /// Gets the byte order.
        /// </summary>
        /// <value>The byte order.</value>
        public ByteOrderType ByteOrder { get; set; }

        /// <summary>
        /// Gets the conversion function name.
        /// </summary>
        /// <value>The conversion function name.</value>
        public string ConversionFunctionName { get; set; }

        /// <summary>
        /// Gets the data bit mask.
        /// </summary>
        /// <value>The data bit mask.</value>
        public uint DataBitMask { get; set; }

        /// <summary>
        /// Gets a unique identifier that identifies the instance of this definition within the system/telemetry function bundle.
        /// </summary>
        public Guid DefinitionInstanceIdentifier { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets the error bit mask
        /// </summary>
        public uint ErrorBitMask { get; set; }

        /// <summary>
        /// Gets the format.
        /// </summary>
        /// <value>The format.</value>
        public string Format { get; set; }

        /// <summary>
        /// Gets the format override.
        /// </summary>
        /// <value>The format override.</value>
        public string FormatOverride { get; set; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        /// <value>The maximum value.</value>
        public double MaximumValue { get; set; }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        /// <value>The minimum value.</value>
        public double MinimumValue { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the offset value.
        /// </summary>
        /// <value>The offset value.</value>
        public double OffsetValue { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="IFunctionOutputParameter"/> is shown in POC.
        /// </summary>
        public bool ShowInBrowser { get; set; }

        /// <summary>
        /// Gets the units.
        /// </summary>
        /// <value>The units.</value>
        public string Units { get; set; }

        /// <summary>
        /// Gets the warning maximum value.
        /// </summary>
        /// <value>The warning maximum value.</value>
        public double WarningMaximumValue { get; set; }

        /// <summary>
        /// Gets the warning minimum value.
        /// </summary>
        /// <value>The warning minimum value.</value>
        public double WarningMinimumValue { get; set; }

        #endregion
    }
}
