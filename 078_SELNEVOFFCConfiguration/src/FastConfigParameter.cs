/*
 * Presents a protobuf Parameter message as a Parameter, reading each value from the message on
 * access. IsHidden and IsAvailable are constants. Optional strings become null when they are
 * absent. ChannelIds and Function create fresh wrapper objects on every call, around the message's
 * channel list and function definition.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using SELNEVO.Configuration;

namespace SELNEVO.FFC.Configuration
{
    internal class FastConfigParameter : Parameter
    {
        private readonly string applicationName;
        private readonly Format.Protobuf.Parameter apbParameter;

        public FastConfigParameter(string applicationName, Format.Protobuf.Parameter apbParameter)
        {
            this.applicationName = applicationName;
            this.apbParameter = apbParameter;
        }

        public override string ApplicationName
        {
            get => this.applicationName;
        }

        public override ParameterType Type
        {
            // Numeric enum cast. ByteOrder below is handled the same way.
            get => (ParameterType)this.apbParameter.Type;
        }

        public override string Identifier
        {
            get => this.apbParameter.Identifier;
        }

        public override string Name
        {
            get => this.apbParameter.Name;
        }

        public override string Description
        {
            get => this.apbParameter.Description;
        }

        public override double MinimumValue
        {
            get => this.apbParameter.MinimumValue;
        }

        public override double MaximumValue
        {
            get => this.apbParameter.MaximumValue;
        }

        public override double WarningMinimumValue
        {
            get => this.apbParameter.WarningMinimumValue;
        }

        public override double WarningMaximumValue
        {
            get => this.apbParameter.WarningMaximumValue;
        }

        public override ByteOrder ByteOrder
        {
            get => (ByteOrder)(this.apbParameter.ByteOrder);
        }

        public override double OffsetValue
        {
            get => this.apbParameter.OffsetValue;
        }

        public override uint DataBitMask
        {
            get => this.apbParameter.DataBitMask;
        }

        public override uint ErrorBitMask
        {
            get => this.apbParameter.ErrorBitMask;
        }

        public override short BitShift
        {
            // Cast down to short, so in the default unchecked context a stored 40000 reads as
            // -25536 (40000 − 65536).
            get => (short)(this.apbParameter.BitShift);
        }

        public override string ConversionName
        {
            get => this.apbParameter.ConversionName;
        }

        public override bool IsHidden
        {
            // Fixed at false, and IsAvailable is fixed at true. Neither depends on the message.
            get => false;
        }

        public override bool IsAvailable
        {
            get => true;
        }

        public override string UnitOverride
        {
            // Uses field presence, so an override that was never set reads as null instead of an
            // empty string, and FormatOverride works the same way.
            get => this.apbParameter.HasUnitOverride ? this.apbParameter.UnitOverride : null;
        }

        public override string FormatOverride
        {
            get => this.apbParameter.HasFormatOverride ? this.apbParameter.FormatOverride : null;
        }

        public override bool HasChannels
        {
            // True only when the message lists at least one channel id.
            get => this.apbParameter.Channels.Count > 0;
        }

        public override bool HasFunction
        {
            get => this.apbParameter.Function != null;
        }

        public override IReadOnlyCollection<uint> ChannelIds
        {
            // Each call creates a new read-only wrapper over the message's list without copying
            // it, so the ids stay in message order.
            get => new ReadOnlyCollection<uint>(this.apbParameter.Channels);
        }

        public override ParameterFunction Function
        {
            // Returns null when the message has no function, which keeps it consistent with
            // HasFunction, and otherwise returns a new wrapper on each access.
            get => FastConfigParameterFunction.Create(this.apbParameter.Function);
        }
    }
}
