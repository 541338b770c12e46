/*
 * Presents one application record read from a protobuf Application message through the abstract
 * Application type. Name comes from a separate constructor argument. Description, Identity and
 * RdaInfo are read from the message each time they are accessed. Every collection getter returns
 * the Value of a Lazy supplied by the caller, so the caller decides how and when each collection
 * is built. After a Lazy has produced its collection, later calls return that same instance.
 */
using System;
using System.Collections.Generic;

using SELNEVO.Configuration;

namespace SELNEVO.FFC.Configuration
{
    internal class FastConfigApplication : Application
    {
        /// <summary>
        /// Held apart from the message, so Name returns this argument and never a field of
        /// apbApplication.
        /// </summary>
        private readonly string name;
        private readonly Format.Protobuf.Application apbApplication;
        private readonly Lazy<IReadOnlyCollection<ParameterGroup>> lazyChildParameterGroups;
        private readonly Lazy<IReadOnlyCollection<Parameter>> lazyChildParameters;
        private readonly Lazy<IReadOnlyCollection<Parameter>> lazyParameters;
        private readonly Lazy<IReadOnlyCollection<Channel>> lazyChannels;
        private readonly Lazy<IReadOnlyCollection<Conversion>> lazyConversions;
        private readonly Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions;
        private readonly Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions;

        /// <summary>
        /// Arguments are stored as given, with no null checks, so a null message fails only when
        /// Description, Identity or RdaInfo is read.
        /// </summary>
        internal FastConfigApplication(string name,
                                       Format.Protobuf.Application apbApplication,
                                       Lazy<IReadOnlyCollection<ParameterGroup>> lazyChildParameterGroups,
                                       Lazy<IReadOnlyCollection<Parameter>> lazyChildParameters,
                                       Lazy<IReadOnlyCollection<Parameter>> lazyParameters,
                                       Lazy<IReadOnlyCollection<Channel>> lazyChannels,
                                       Lazy<IReadOnlyCollection<Conversion>> lazyConversions,
                                       Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions,
                                       Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions)
        {
            this.name = name;
            this.apbApplication = apbApplication;
            this.lazyChildParameterGroups = lazyChildParameterGroups;
            this.lazyChildParameters = lazyChildParameters;
            this.lazyParameters = lazyParameters;
            this.lazyChannels = lazyChannels;
            this.lazyConversions = lazyConversions;
            this.lazyErrorDefinitions = lazyErrorDefinitions;
            this.lazyEventDefinitions = lazyEventDefinitions;
        }

        public override string Name
        {
            get => this.name;
        }

        public override string Description
        {
            get => this.apbApplication.Description;
        }

        public override ApplicationIdentity Identity
        {
            // Identity is null when the message has no ApplicationId set. Id and version are cast
            // down to ushort, so in the default unchecked context an id of 70000 becomes 4464
            // (70000 − 65536).
            get => this.apbApplication.HasApplicationId ?
                        new ApplicationIdentity(this.apbApplication.ApplicationCommsPath,
                                                (ushort)(this.apbApplication.ApplicationId),
                                                (ushort)(this.apbApplication.ApplicationVersion)) :
                        null;
        }

        public override ApplicationRda RdaInfo
        {
            // A stricter test than Identity: an ApplicationId that is present but equal to 0 gives
            // a non-null Identity and a null RdaInfo. RdaSupport is mapped onto the enum by its
            // numeric value.
            get => (this.apbApplication.HasApplicationId && this.apbApplication.ApplicationId != 0) ?
                        new ApplicationRda((uint)this.apbApplication.OwnerId, (RdaSupport)apbApplication.RdaSupport) :
                        null;
        }

        public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups()
        {
            // The first access runs the caller's factory, and any exception from that factory
            // reaches the caller of this getter.
            return this.lazyChildParameterGroups.Value;
        }

        public override IReadOnlyCollection<Parameter> GetChildParameters()
        {
            return this.lazyChildParameters.Value;
        }

        public override IReadOnlyCollection<Parameter> GetParameters()
        {
            return this.lazyParameters.Value;
        }

        public override IReadOnlyCollection<Channel> GetChannels()
        {
            return this.lazyChannels.Value;
        }

        public override IReadOnlyCollection<Conversion> GetConversions()
        {
            return this.lazyConversions.Value;
        }

        public override IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions()
        {
            return this.lazyErrorDefinitions.Value;
        }

        public override IReadOnlyCollection<EventDefinition> GetEventDefinitions()
        {
            return this.lazyEventDefinitions.Value;
        }
    }
}
