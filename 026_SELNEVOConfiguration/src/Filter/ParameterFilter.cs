/*
 * ParameterFilter is an abstract Parameter that wraps another Parameter and forwards every member
 * it overrides, from the value limits and bit masks to the channel and function data, to that
 * wrapped instance. A derived class can override only the members it wants to change, and all the
 * others still answer from the underlying parameter. Each property reads the wrapped parameter
 * when it is accessed instead of keeping a copy, so the filter holds no state of its own besides
 * that reference.
 */
namespace SELNEVO.Configuration.Filter
{
    /// <summary>
    /// A parameter that gets values from an underlying parameter
    /// </summary>
    public abstract class ParameterFilter : Parameter
    {
        /// <summary>
        /// The wrapped parameter is set once in the constructor and is readonly, so every
        /// forwarding member can use it without a null check.
        /// </summary>
        private readonly Parameter parameter;

        /// <summary>
        /// Creates a new parameter instance based on an underlying parameter.
        /// </summary>
        /// <param name="parameter">The underlying parameter.</param>
        protected ParameterFilter(Parameter parameter)
        {
            // A null argument throws ArgumentNullException here, at construction. Without this
            // check, the filter would be created but every forwarded property would throw a
            // NullReferenceException on its first access.
            this.parameter = parameter ?? throw new System.ArgumentNullException(nameof(parameter));
        }

        /// <inheritdoc />
        public override ParameterType Type => parameter.Type;

        /// <inheritdoc />
        public override bool IsHidden => parameter.IsHidden;

        /// <inheritdoc />
        public override bool IsAvailable => parameter.IsAvailable;

        /// <inheritdoc />
        public override string Identifier => parameter.Identifier;

        /// <inheritdoc />
        public override string Name => parameter.Name;

        /// <inheritdoc />
        public override string Description => parameter.Description;

        /// <inheritdoc />
        public override string ApplicationName => parameter.ApplicationName;

        /// <inheritdoc />
        public override double MinimumValue => parameter.MinimumValue;

        /// <inheritdoc />
        public override double MaximumValue => parameter.MaximumValue;

        /// <inheritdoc />
        public override double WarningMinimumValue => parameter.WarningMinimumValue;

        /// <inheritdoc />
        public override double WarningMaximumValue => parameter.WarningMaximumValue;
        
        /// <inheritdoc />
        public override string FormatOverride => parameter.FormatOverride;

        /// <inheritdoc />
        public override string UnitOverride => parameter.UnitOverride;

        /// <inheritdoc />
        public override ByteOrder ByteOrder => parameter.ByteOrder;

        /// <inheritdoc />
        public override double OffsetValue => parameter.OffsetValue;

        /// <inheritdoc />
        public override uint DataBitMask => parameter.DataBitMask;

        /// <inheritdoc />
        public override uint ErrorBitMask => parameter.ErrorBitMask;

        /// <inheritdoc />
        public override short BitShift => parameter.BitShift;

        /// <inheritdoc />
        public override string ConversionName => parameter.ConversionName;

        /// <inheritdoc />
        public override bool HasChannels => parameter.HasChannels;

        /// <inheritdoc />
        public override System.Collections.Generic.IReadOnlyCollection<uint> ChannelIds => parameter.ChannelIds;

        /// <inheritdoc />
        public override bool HasFunction => parameter.HasFunction;

        /// <inheritdoc />
        public override ParameterFunction Function => parameter.Function;
    }
}
