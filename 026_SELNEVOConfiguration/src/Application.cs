using System;
using System.Collections.Generic;
using SELNEVO.Configuration.Impl;

namespace SELNEVO.Configuration
{
    /// <summary>
    /// An OCS application.
    /// </summary>
    public abstract class Application : IParameterTreeGroup
    {
        /// <summary>
        /// The application name.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// The application description.
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// If this defines an identity that is OCS-connected.
        /// </summary>
        public virtual bool HasIdentity
        {
            // Derived from Identity rather than stored, so it can never disagree with it; a
            // subclass that overrides this must keep it true exactly when Identity is non-null.
            get { return this.Identity != null; }
        }

        /// <summary>
        /// The OCS identity.
        /// </summary>
        public abstract ApplicationIdentity Identity { get; }

        /// <summary>
        /// The application Id.
        /// </summary>
        public ApplicationVersionId? ApplicationId
        {
            // Null when there is no identity, so callers must handle a missing value rather than a
            // zero ID.
            get { return this.Identity?.ApplicationVersionId; }
        }

        /// <summary>
        /// The OCS CommsPath.
        /// </summary>
        public string CommsPath
        {
            // Null when there is no identity; an identity itself never holds a null comms path,
            // because its constructor rejects one.
            get { return this.Identity?.CommsPath; }
        }

        /// <summary>
        /// If this defines RDA Info.
        /// </summary>
        public virtual bool HasRdaInfo
        {
            // Derived from RdaInfo; an application that declares no RDA support at all reports
            // false here, which differs from holding ApplicationRda.NotSupported.
            get { return this.RdaInfo != null; }
        }

        /// <summary>
        /// RDA Info.
        /// </summary>
        public abstract ApplicationRda RdaInfo { get; }

        /// <summary>
        /// Gets the child parameter groups.
        /// </summary>
        /// <returns></returns>
        public abstract IReadOnlyCollection<ParameterGroup> GetChildParameterGroups();

        /// <summary>
        /// Gets the child parameters.
        /// </summary>
        /// <returns></returns>
        public abstract IReadOnlyCollection<Parameter> GetChildParameters();

        /// <summary>
        /// Implemented explicitly so the tree sees the application name as its identifier without
        /// adding an Identifier member to the public surface.
        /// </summary>
        string IParameterTreeGroup.Identifier
        {
            get { return this.Name; }
        }

        /// <summary>
        /// Explicit implementation that forwards to the public Description, so both views always
        /// return the same text.
        /// </summary>
        string IParameterTreeGroup.Description
        {
            get { return this.Description; }
        }

        /// <summary>
        /// Gets all of the parameters under this node.
        /// </summary>
        /// <returns></returns>
        public abstract IReadOnlyCollection<Parameter> GetParameters();

        /// <summary>
        /// Gets the channels.
        /// </summary>
        /// <returns></returns>
        public abstract IReadOnlyCollection<Channel> GetChannels();

        /// <summary>
        /// Gets the conversions.
        /// </summary>
        /// <returns></returns>
        public abstract IReadOnlyCollection<Conversion> GetConversions();

        /// <summary>
        /// Gets the error definitions.
        /// </summary>
        /// <returns></returns>
        public abstract IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions();

        /// <summary>
        /// Gets the event definitions.
        /// </summary>
        /// <returns></returns>
        public abstract IReadOnlyCollection<EventDefinition> GetEventDefinitions();

        /// <summary>
        /// Creates an application.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="identity"></param>
        /// <param name="rdaInfo"></param>
        /// <param name="childParameterGroups"></param>
        /// <param name="childParameters"></param>
        /// <param name="channels"></param>
        /// <param name="conversions"></param>
        /// <param name="errorDefinitions"></param>
        /// <param name="eventDefinitions"></param>
        /// <returns></returns>
        public static Application Create(string name, string description, ApplicationIdentity identity, ApplicationRda rdaInfo, IReadOnlyCollection<ParameterGroup> childParameterGroups, IReadOnlyCollection<Parameter> childParameters, IReadOnlyCollection<Channel> channels, IReadOnlyCollection<Conversion> conversions, IReadOnlyCollection<ErrorDefinition> errorDefinitions, IReadOnlyCollection<EventDefinition> eventDefinitions)
        {
            // The collections are passed straight through to the implementation, which fixes their
            // contents when the application is built.
            return new ApplicationImpl(name, description, identity, rdaInfo, childParameterGroups, childParameters, channels, conversions, errorDefinitions, eventDefinitions);
        }

        /// <summary>
        /// Creates an application.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="identity"></param>
        /// <param name="rdaInfo"></param>
        /// <param name="childParameterGroups"></param>
        /// <param name="childParameters"></param>
        /// <param name="lazyChannels"></param>
        /// <param name="lazyConversions"></param>
        /// <param name="lazyErrorDefinitions"></param>
        /// <param name="lazyEventDefinitions"></param>
        /// <returns></returns>
        public static Application Create(string name, string description, ApplicationIdentity identity, ApplicationRda rdaInfo, IReadOnlyCollection<ParameterGroup> childParameterGroups, IReadOnlyCollection<Parameter> childParameters, Lazy<IReadOnlyCollection<Channel>> lazyChannels, Lazy<IReadOnlyCollection<Conversion>> lazyConversions, Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions, Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions)
        {
            // Lazy overload: the channels, conversions, errors and events are only produced when
            // first requested, which lets large lists be loaded on demand.
            return new ApplicationImpl(name, description, identity, rdaInfo, childParameterGroups, childParameters, lazyChannels, lazyConversions, lazyErrorDefinitions, lazyEventDefinitions);
        }
    }

    /// <summary>
    /// Application OCS identity.
    /// </summary>
    public sealed class ApplicationIdentity
    {
        /// <summary>
        /// Both fields are readonly, so an identity is immutable once built.
        /// </summary>
        private readonly string commsPath;
        private readonly ApplicationVersionId applicationId;

        /// <summary>
        /// Creates an application identity.
        /// </summary>
        /// <param name="commsPath"></param>
        /// <param name="applicationId"></param>
        public ApplicationIdentity(string commsPath, uint applicationId) : this(commsPath, new ApplicationVersionId(applicationId))
        {
        }

        /// <summary>
        /// Creates an application identity.
        /// </summary>
        /// <param name="commsPath"></param>
        /// <param name="appId"></param>
        /// <param name="appVersion"></param>
        public ApplicationIdentity(string commsPath, ushort appId, ushort appVersion) : this(commsPath, new ApplicationVersionId(appId, appVersion))
        {
        }

        /// <summary>
        /// Creates an application identity.
        /// </summary>
        /// <param name="commsPath"></param>
        /// <param name="applicationId"></param>
        public ApplicationIdentity(string commsPath, ApplicationVersionId applicationId)
        {
            // A comms path is required; the ID is a struct and so always has a value, even if it
            // is zero.
            this.commsPath = commsPath ?? throw new ArgumentNullException(nameof(commsPath));
            // Stored as the packed value, so an identity built from a uint and one built from the
            // matching ID and version pair are the same.
            this.applicationId = applicationId;
        }

        /// <summary>
        /// The comms path.
        /// </summary>
        public string CommsPath
        {
            get { return this.commsPath; }
        }

        /// <summary>
        /// The application version ID.
        /// </summary>
        public ApplicationVersionId ApplicationVersionId
        {
            get { return this.applicationId; }
        }
    }

    /// <summary>
    /// An application's RDA information.
    /// </summary>
    public sealed class ApplicationRda
    {
        /// <summary>
        /// Creates a NotSupported instance.
        /// </summary>
        public static readonly ApplicationRda NotSupported = new ApplicationRda(ApplicationRda.DefaultOwnerId, RdaSupport.NotSupported);

        /// <summary>
        /// The default owner Id.
        /// </summary>
        public const uint DefaultOwnerId = UInt16.MaxValue;

        /// <summary>
        /// Creates RDA info.
        /// </summary>
        /// <param name="ownerId"></param>
        /// <param name="rdaSupport"></param>
        public ApplicationRda(uint ownerId, RdaSupport rdaSupport)
        {
            // Any owner ID is accepted, including values above DefaultOwnerId; no range check is
            // made here.
            this.OwnerId = ownerId;
            this.RdaSupport = rdaSupport;
        }

        /// <summary>
        /// The owner Id.
        /// </summary>
        public uint OwnerId { get; }

        /// <summary>
        /// The RDA handler capabilities.
        /// </summary>
        public RdaSupport RdaSupport { get; }
    }

    /// <summary>
    /// A uint wrapper for an application version id.
    /// </summary>
    public struct ApplicationVersionId
    {
        /// <summary>
        /// The value.
        /// </summary>
        public uint Value;

        /// <summary>
        /// Creates a wrapper.
        /// </summary>
        /// <param name="value"></param>
        public ApplicationVersionId(uint value)
        {
            // The raw value is kept as given, so Id and Version are read back from its high and
            // low 16 bits; for example 0x00030002 gives Id 3 and Version 2.
            this.Value = value;
        }

        /// <summary>
        /// Creates an application Id.
        /// </summary>
        /// <param name="appId"></param>
        /// <param name="appVersion"></param>
        public ApplicationVersionId(ushort appId, ushort appVersion)
        {
            // The application Id is in the high 16 bits,
            // the version in the low 16.
            this.Value = ((uint)appId << 16) | appVersion;
        }

        /// <summary>
        /// Gets the ID portion of the value.
        /// </summary>
        public ushort Id
        {
            // The shift drops the version bits, so the cast to ushort loses nothing; for example
            // 0x00030002 gives 3.
            get { return (ushort)(this.Value >> 16); }
        }

        /// <summary>
        /// Gets the version portion of the value.
        /// </summary>
        public ushort Version
        {
            // The mask keeps only the low 16 bits; for example 0x00030002 gives 2.
            get { return (ushort)(this.Value & 0xFFFF); }
        }
    }
}
