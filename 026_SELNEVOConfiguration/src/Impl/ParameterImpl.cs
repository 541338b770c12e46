/*
 * Holds one immutable parameter definition. The constructor validates the required strings and the
 * channel list, stores every value as given, and copies the channel IDs. Each property returns its
 * stored value, with three exceptions: IdentifierWithoutApp is computed by the base class on first
 * read and then cached, IsHidden is always false and IsAvailable is always true, whatever was
 * passed in.
 */
using System;
using System.Collections.Generic;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class ParameterImpl : Parameter
    {
        private readonly ParameterType type;
        private readonly string identifier;
        private readonly string name;
        private readonly string description;
        private readonly string applicationName;
        private readonly double minimumValue;
        private readonly double maximumValue;
        private readonly double warningMinimumValue;
        private readonly double warningMaximumValue;
        private readonly string formatOverride;
        private readonly string unitOverride;
        private readonly ByteOrder byteOrder;
        private readonly double offsetValue;
        /// <summary>
        /// The data mask, error mask and bit shift are only stored; nothing here applies them to
        /// raw values.
        /// </summary>
        private readonly uint dataBitMask;
        private readonly uint errorBitMask;
        private readonly short bitShift;
        private readonly string conversionName;
        /// <summary>
        /// Read-only wrapper over a private copy, so it cannot be modified through the property and
        /// is unaffected by the caller's list.
        /// </summary>
        private readonly IReadOnlyList<uint> channelIds;
        private readonly ParameterFunction function;
        /// <summary>
        /// Caches the base class result for IdentifierWithoutApp so it is worked out at most once
        /// per instance.
        /// </summary>
        private readonly Lazy<string> lazyIdentifierWithoutApp;

        /// <summary>
        /// Identifier, name, description, applicationName, conversionName and channelIds must not
        /// be null. FormatOverride, unitOverride and function may be null. The numeric limits are
        /// not cross-checked, so a minimum above its maximum, or warning limits outside the hard
        /// limits, are accepted as given.
        /// </summary>
        internal ParameterImpl(ParameterType type, string identifier, string name, string description, string applicationName, double minimumValue, double maximumValue, double warningMinimumValue, double warningMaximumValue, string formatOverride, string unitOverride, ByteOrder byteOrder, double offsetValue, uint dataBitMask, uint errorBitMask, short bitShift, string conversionName, IList<uint> channelIds, ParameterFunction function = null)
        {
            if (identifier == null)
            {
                throw new ArgumentNullException(nameof(identifier));
            }
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            if (description == null)
            {
                throw new ArgumentNullException(nameof(description));
            }
            if (applicationName == null)
            {
                throw new ArgumentNullException(nameof(applicationName));
            }
            if (conversionName == null)
            {
                throw new ArgumentNullException(nameof(conversionName));
            }
            if (channelIds == null)
            {
                throw new ArgumentNullException(nameof(channelIds));
            }
            this.type = type;
            this.identifier = identifier;
            this.name = name;
            this.description = description;
            this.applicationName = applicationName;
            this.unitOverride = unitOverride;
            this.minimumValue = minimumValue;
            this.maximumValue = maximumValue;
            this.warningMinimumValue = warningMinimumValue;
            this.warningMaximumValue = warningMaximumValue;
            this.formatOverride = formatOverride;
            this.byteOrder = byteOrder;
            this.offsetValue = offsetValue;
            this.dataBitMask = dataBitMask;
            this.errorBitMask = errorBitMask;
            this.bitShift = bitShift;
            this.conversionName = conversionName;
            // The IDs are copied into a new list before being wrapped, so later edits to the
            // caller's list do not change this parameter.
            this.channelIds = new List<uint>(channelIds).AsReadOnly();
            this.function = function;
            // The lambda runs the base getter only on first access, after construction has
            // finished, so the base logic sees a fully initialised instance. Lazy<T> with default
            // settings runs it once even when first read from several threads.
            lazyIdentifierWithoutApp = new Lazy<string>(() => base.IdentifierWithoutApp);
        }

        public override ParameterType Type => type;

        public override string Identifier => identifier;

        public override string IdentifierWithoutApp => lazyIdentifierWithoutApp.Value;

        public override string Name => name;

        public override string Description => description;

        public override string ApplicationName => applicationName;

        public override double MinimumValue => minimumValue;

        public override double MaximumValue => maximumValue;

        public override double WarningMinimumValue => warningMinimumValue;

        public override double WarningMaximumValue => warningMaximumValue;

        public override string FormatOverride => formatOverride;

        public override string UnitOverride => unitOverride;

        public override ByteOrder ByteOrder => byteOrder;

        public override double OffsetValue => offsetValue;

        public override uint DataBitMask => dataBitMask;

        public override uint ErrorBitMask => errorBitMask;

        public override short BitShift => bitShift;

        public override string ConversionName => conversionName;

        /// <summary>
        /// Fixed values: this implementation never reports itself hidden and always reports itself
        /// available.
        /// </summary>
        public override bool IsHidden => false;

        public override bool IsAvailable => true;

        /// <summary>
        /// The stored list is exposed through the narrower IReadOnlyCollection type.
        /// </summary>
        public override IReadOnlyCollection<uint> ChannelIds => channelIds;

        public override ParameterFunction Function => function;
    }
}
