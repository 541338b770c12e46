/*
 * Holds one application's configuration: its name, description, identity and RDA info, its direct
 * child parameter groups and parameters, and its channels, conversions, error definitions and
 * event definitions. Two constructors fill the same fields. One takes ready collections, wraps
 * them in Lazy instances and evaluates them at once. The other takes the caller's Lazy instances
 * and leaves them unevaluated until a getter first asks for them. In both cases the full parameter
 * list is built on demand from TraverseParameters over this object, deduplicated and cached, and
 * no field changes after construction.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace SELNEVO.Configuration.Impl
{
    internal sealed class ApplicationImpl : Application
    {
        private readonly string name;
        private readonly string description;
        private readonly ApplicationIdentity identity;
        private readonly ApplicationRda rdaInfo;
        private readonly IReadOnlyCollection<ParameterGroup> childParameterGroups;
        private readonly IReadOnlyCollection<Parameter> childParameters;

        /// <summary>
        /// Unlike the four Lazy fields below, this one is never supplied by a caller; each
        /// constructor creates it with Lazy's default thread-safe mode, so concurrent first calls
        /// to GetParameters compute it only once.
        /// </summary>
        private readonly Lazy<IReadOnlyCollection<Parameter>> lazyParameters;
        private readonly Lazy<IReadOnlyCollection<Channel>> lazyChannels;
        private readonly Lazy<IReadOnlyCollection<Conversion>> lazyConversions;
        private readonly Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions;
        private readonly Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions;

        public ApplicationImpl(
            string name,
            string description,
            ApplicationIdentity identity,
            ApplicationRda rdaInfo,
            IReadOnlyCollection<ParameterGroup> childParameterGroups,
            IReadOnlyCollection<Parameter> childParameters,
            IReadOnlyCollection<Channel> channels,
            IReadOnlyCollection<Conversion> conversions,
            IReadOnlyCollection<ErrorDefinition> errorDefinitions,
            IReadOnlyCollection<EventDefinition> eventDefinitions)
        {
            // Name and description are checked first, so a null name throws ArgumentNullException
            // for name even when other arguments are also invalid.
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.description = description ?? throw new ArgumentNullException(nameof(description));
            this.identity = identity;
            this.rdaInfo = rdaInfo;

            // Identity is required only when RDA info is given and its support is not
            // NotSupported. For example, rdaInfo with NotSupported and a null identity is accepted
            // here, whereas the deferred constructor rejects any non-null rdaInfo without
            // identity.
            if (rdaInfo != null
                && rdaInfo.RdaSupport != RdaSupport.NotSupported
                && identity == null)
            {
                throw new ArgumentNullException(
                    nameof(identity), $"identity is required if {nameof(rdaInfo)} is specified with RDA support");
            }

            // Every collection must be non-null, but an empty collection is accepted.
            if (childParameterGroups == null)
            {
                throw new ArgumentNullException(nameof(childParameterGroups));
            }

            if (childParameters == null)
            {
                throw new ArgumentNullException(nameof(childParameters));
            }

            if (channels == null)
            {
                throw new ArgumentNullException(nameof(channels));
            }

            if (conversions == null)
            {
                throw new ArgumentNullException(nameof(conversions));
            }

            if (errorDefinitions == null)
            {
                throw new ArgumentNullException(nameof(errorDefinitions));
            }

            if (eventDefinitions == null)
            {
                throw new ArgumentNullException(nameof(eventDefinitions));
            }

            this.childParameterGroups = childParameterGroups;
            this.childParameters = childParameters;

            // Implementation detail: These are already loaded into memory, so they're lazy but should never compute
            lazyChannels = new Lazy<IReadOnlyCollection<Channel>>(() => channels, System.Threading.LazyThreadSafetyMode.None);
            lazyConversions = new Lazy<IReadOnlyCollection<Conversion>>(() => conversions, System.Threading.LazyThreadSafetyMode.None);
            lazyErrorDefinitions = new Lazy<IReadOnlyCollection<ErrorDefinition>>(() => errorDefinitions, System.Threading.LazyThreadSafetyMode.None);
            lazyEventDefinitions = new Lazy<IReadOnlyCollection<EventDefinition>>(() => eventDefinitions, System.Threading.LazyThreadSafetyMode.None);

            // The lambda captures this, but it runs only on the first GetParameters call, after
            // the child collections are assigned. Results are deduplicated with
            // EqualityComparers.Parameter and copied to a list, so later calls return the same
            // read-only instance.
            lazyParameters = new Lazy<IReadOnlyCollection<Parameter>>(
                () => this.TraverseParameters().Distinct(EqualityComparers.Parameter).ToList().AsReadOnly());

            // Forcing each value here means the None thread-safety mode never meets a concurrent
            // first access; every later read only returns the already created collection.
            _ = lazyChannels.Value;
            _ = lazyConversions.Value;
            _ = lazyErrorDefinitions.Value;
            _ = lazyEventDefinitions.Value;
        }

        /// <summary>
        /// This is a unique constructor that provides deferred access to the "large" collections 
        /// of this model. In cases where we can defer loading until a request comes in to do so, this
        /// allows the consumer to get roots out quickly and the consumer is expected to call back later
        /// for generation of the large collections.
        /// </summary>
        public ApplicationImpl(
            string name,
            string description,
            ApplicationIdentity identity,
            ApplicationRda rdaInfo,
            IReadOnlyCollection<ParameterGroup> childParameterGroups,
            IReadOnlyCollection<Parameter> childParameters,
            Lazy<IReadOnlyCollection<Channel>> lazyChannels,
            Lazy<IReadOnlyCollection<Conversion>> lazyConversions,
            Lazy<IReadOnlyCollection<ErrorDefinition>> lazyErrorDefinitions,
            Lazy<IReadOnlyCollection<EventDefinition>> lazyEventDefinitions)
        {
            this.name = name ?? throw new ArgumentNullException(nameof(name));
            this.description = description ?? throw new ArgumentNullException(nameof(description));
            this.identity = identity;
            this.rdaInfo = rdaInfo;

            // This check is stricter than the eager constructor's: any non-null rdaInfo requires
            // identity, whatever its RdaSupport value.
            if (rdaInfo != null && identity == null)
            {
                throw new ArgumentNullException(
                    nameof(identity), $"identity is required if {nameof(rdaInfo)} is specified");
            }

            this.childParameterGroups = childParameterGroups ?? throw new ArgumentNullException(nameof(childParameterGroups));
            this.childParameters = childParameters ?? throw new ArgumentNullException(nameof(childParameters));

            // Loaded externally potentially, so defer, but eventually must be loaded
            this.lazyChannels = lazyChannels ?? throw new ArgumentNullException(nameof(lazyChannels));
            this.lazyConversions = lazyConversions ?? throw new ArgumentNullException(nameof(lazyConversions));
            this.lazyErrorDefinitions = lazyErrorDefinitions ?? throw new ArgumentNullException(nameof(lazyErrorDefinitions));
            this.lazyEventDefinitions = lazyEventDefinitions ?? throw new ArgumentNullException(nameof(lazyEventDefinitions));

            // This is the same cached parameter list as in the eager constructor, and it is still
            // unevaluated here.
            this.lazyParameters = new Lazy<IReadOnlyCollection<Parameter>>(
                () => this.TraverseParameters().Distinct(EqualityComparers.Parameter).ToList().AsReadOnly());
        }

        public override string Name => name;

        public override string Description => description;

        public override ApplicationIdentity Identity => identity;

        public override ApplicationRda RdaInfo => rdaInfo;

        /// <summary>
        /// Returns only the direct children passed to the constructor, unlike GetParameters, which
        /// comes from TraverseParameters.
        /// </summary>
        public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups()
        {
            return childParameterGroups;
        }

        public override IReadOnlyCollection<Parameter> GetChildParameters()
        {
            return childParameters;
        }

        /// <summary>
        /// Computed on the first call, not in either constructor, so callers that never ask for it
        /// do not pay for the traversal.
        /// </summary>
        public override IReadOnlyCollection<Parameter> GetParameters()
        {
            return lazyParameters.Value;
        }

        /// <summary>
        /// With the deferred constructor, the first call runs the caller's factory, so its cost or
        /// exception lands here rather than at construction; the same holds for the three getters
        /// below.
        /// </summary>
        public override IReadOnlyCollection<Channel> GetChannels()
        {
            return lazyChannels.Value;
        }

        public override IReadOnlyCollection<Conversion> GetConversions()
        {
            return lazyConversions.Value;
        }

        public override IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions()
        {
            return lazyErrorDefinitions.Value;
        }

        public override IReadOnlyCollection<EventDefinition> GetEventDefinitions()
        {
            return lazyEventDefinitions.Value;
        }
    }
}
