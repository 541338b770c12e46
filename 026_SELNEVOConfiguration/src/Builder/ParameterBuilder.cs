using System;
using System.Collections.Generic;

namespace SELNEVO.Configuration.Builder
{
    /// <summary>
    /// Allows for configuration of Parameter attributes.
    /// </summary>
    public sealed class ParameterBuilder
    {
        // Define the type of parameter to be created.
        private ParameterType type;

        // A unique and meaningful short string used to identify the parameter within the application.
        private string identifier;

        // A unique and meaningful long string used to identify this parameter outside of the
        // application to the user, or if there is no Description, in the application.
        private string name;

        // A descriptive name used to identify this parameter outside of the application to the user.
        private string description;

        // A TaskedFunction containing the presentation conversion to be applied to a
        // function or composite function to determine the value of the parameter.
        private string conversionName = "1to1";

        // The minimum valid value for this parameter.
        private double minimumValue;

        // The maximum valid value for this parameter.
        private double maximumValue;

        // The lower acceptable value for this Parameter.
        private double warningMinimumValue;

        // The upper acceptable value for this Parameter.
        private double warningMaximumValue;

        // If FormatOverride is not null or empty, it is the format to apply to this
        // Parameter when formatting the value.
        private string formatOverride;

        // If UnitOverride is not null or empty, it is the unit to use instead of the
        // Conversion's unit when displaying the Parameter value.
        private string unitOverride;

        // Defines the byteOrder for multi-byte values.
        private ByteOrder byteOrder = ByteOrder.LittleEndian;

        // A value to be added before the conversion occurs. This is applied after the
        // DataBitMask field. This value defaults to '0. Note: this field was added to
        // support hardware that can apply an offset to ADC channels.
        private double offsetValue;

        // A mask of the bits in the channel's data that make up this Parameter. This value
        // defaults to '0.
        private uint dataBitMask;

        // A mask of the bits in channel's data that represent error or validity states
        // for this Parameter. This value defaults to '0.
        private uint errorBitMask;

        // A value representing the number of bits to shift the data field.
        // A negative value represents shifting to the right.  This value defaults to '0.
        private short bitShift;

        // The fields that make up the function that can be used to determine the value of the
        // parameter.
        private ParameterFunctionBuilder function;

        // The channel IDs to use for this parameter
        private IList<uint> channelIds = new List<uint>(1);

        /// <summary>
        /// Constructs a new instance of a <see cref="ParameterBuilder"/> instance with minimal defaults.
        /// </summary>
        /// <param name="identifier">
        /// Unique and meaningful short string used to identify this parameter within the application.
        /// </param>
        /// <param name="name">
        /// Unique and meaningful long string used to identify this parameter outside of the
        /// application to the user, or if there is no Description, in the application.
        /// </param>
        /// <param name="description">
        /// Descriptive name used to identify this parameter outside of the application to the user.
        /// </param>
        public ParameterBuilder(string identifier, string name, string description)
        {
            // Identifier, name and description must all be non-empty; each setter below enforces
            // the same rule so they never become null or empty.
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException(nameof(identifier));
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (string.IsNullOrEmpty(description))
            {
                throw new ArgumentNullException(nameof(description));
            }

            this.identifier = identifier;
            this.name = name;
            this.description = description;
        }

        /// <summary>
        /// Defines the type of parameter to be created.
        /// </summary>
        public ParameterType Type
        {
            get => type;
            set => type = value;
        }

        /// <summary>
        /// The unique and meaningful short string used to identify the parameter within the application.
        /// </summary>
        public string Identifier
        {
            get => identifier;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(Identifier));
                }

                identifier = value;
            }
        }

        /// <summary>
        /// The unique and meaningful long string used to identify this parameter outside of the
        /// application to the user, or if there is no Description, in the application.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException(nameof(Name));
                }

                name = value;
            }
        }

        /// <summary>
        /// The descriptive name used to identify this parameter outside of the application to the user.
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // For null or empty this throws ArgumentException, while the constructor
                    // throws ArgumentNullException for the same input.
                    throw new ArgumentException(nameof(Description));
                }
                description = value;
            }
        }

        /// <summary>
        /// The minimum valid value for this parameter.
        /// </summary>
        public double MinimumValue
        {
            get => minimumValue;
            // None of the four limits is checked against the others; minimum may exceed maximum
            // and the warning range may lie outside the valid range. All default to 0.
            set => minimumValue = value;
        }

        /// <summary>
        /// The maximum valid value for this parameter.
        /// </summary>
        public double MaximumValue
        {
            get => maximumValue;
            set => maximumValue = value;
        }

        /// <summary>
        /// The lower acceptable value for this Parameter.
        /// </summary>
        public double WarningMinimumValue
        {
            get => warningMinimumValue;
            set => warningMinimumValue = value;
        }

        /// <summary>
        /// The upper acceptable value for this Parameter.
        /// </summary>
        public double WarningMaximumValue
        {
            get => warningMaximumValue;
            set => warningMaximumValue = value;
        }

        /// <summary>
        /// The format to apply to this Parameter when formatting the value.
        /// </summary>
        public string FormatOverride
        {
            get => formatOverride;
            // No check: null or empty means no override, per the field comments.
            set => formatOverride = value;
        }

        /// <summary>
        /// The unit to use instead of the Conversion's unit when displaying the Parameter value.
        /// </summary>
        public string UnitOverride
        {
            get => unitOverride;
            set => unitOverride = value;
        }

        /// <summary>
        /// Defines the byteOrder for multi-byte values.
        /// </summary>
        public ByteOrder ByteOrder
        {
            get => byteOrder;
            // Defaults to LittleEndian when not set.
            set => byteOrder = value;
        }

        /// <summary>
        /// A value to be added before the conversion occurs. This is applied after the
        /// <see cref="DataBitMask"/> field.
        /// </summary>
        public double OffsetValue
        {
            get => offsetValue;
            // Defaults to 0.
            set => offsetValue = value;
        }

        /// <summary>
        /// A mask of the bits in the channel's data that make up this Parameter.
        /// </summary>
        public uint DataBitMask
        {
            get => dataBitMask;
            // Defaults to 0; no check links it to ErrorBitMask, so the two masks may overlap.
            set => dataBitMask = value;
        }

        /// <summary>
        /// A mask of the bits in channel's data that represent error or validity states for this
        /// Parameter.
        /// </summary>
        public uint ErrorBitMask
        {
            get => errorBitMask;
            set => errorBitMask = value;
        }

        /// <summary>
        /// A value representing the number of bits to shift the data field.
        /// A negative value represents shifting to the right.
        /// </summary>
        public short BitShift
        {
            get => bitShift;
            // Negative values mean a right shift; defaults to 0.
            set => bitShift = value;
        }

        /// <summary>
        /// The name of a Conversion to apply to the value of this parameter to determine the
        /// value realted to the presentation method being used.  E.g. if the parameter is to
        /// represent a voltage reading before being stored, then this conversion should account
        /// for the conversion from raw to voltage.
        /// </summary>
        public string ConversionName
        {
            get => conversionName;
            // Starts as "1to1"; may be set to empty but never to null.
            set => conversionName = value ?? throw new ArgumentNullException(nameof(ConversionName));
        }

        /// <summary>
        /// The channel IDs to use for this parameter.
        /// </summary>
        public IList<uint> ChannelIds
        {
            // Returns the live list; it starts empty with a capacity of 1.
            get => channelIds;
            // The assigned list is stored by reference, not copied; null is rejected.
            set => channelIds = value ?? throw new ArgumentNullException(nameof(ChannelIds));
        }

        /// <summary>
        /// The function to be used to generate the value for this parameter.
        /// </summary>
        public ParameterFunctionBuilder Function { get => function; set => function = value; }
    }
}
