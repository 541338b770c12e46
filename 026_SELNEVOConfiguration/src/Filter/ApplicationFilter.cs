/*
 * Wraps another Application and passes each member it overrides straight through to that wrapped
 * instance, so a subclass can override only the members it wants to change while the rest behave
 * exactly like the original. The wrapped instance is fixed at construction and shared by every
 * forwarding member.
 */
using System;
using System.Collections.Generic;

namespace SELNEVO.Configuration.Filter
{
    public abstract class ApplicationFilter : Application
    {
        /// <summary>
        /// Target of every forwarding call below; assigned once and never replaced.
        /// </summary>
        private readonly Application application;

        protected ApplicationFilter(Application application)
        {
            // Rejecting null here means none of the forwarding members has to guard against a
            // missing target later.
            this.application = application ?? throw new ArgumentNullException(nameof(application));
        }

        public override string Name => application.Name;

        public override string Description => application.Description;

        public override ApplicationIdentity Identity => application.Identity;

        public override ApplicationRda RdaInfo => application.RdaInfo;

        /// <summary>
        /// Returns the wrapped instance's own collection unchanged, so a subclass that must hide or
        /// alter entries has to override this method itself.
        /// </summary>
        public override IReadOnlyCollection<ParameterGroup> GetChildParameterGroups()
        {
            return application.GetChildParameterGroups();
        }

        public override IReadOnlyCollection<Parameter> GetChildParameters()
        {
            return application.GetChildParameters();
        }

        public override IReadOnlyCollection<Parameter> GetParameters()
        {
            return application.GetParameters();
        }

        public override IReadOnlyCollection<Channel> GetChannels()
        {
            return application.GetChannels();
        }

        public override IReadOnlyCollection<Conversion> GetConversions()
        {
            return application.GetConversions();
        }

        public override IReadOnlyCollection<ErrorDefinition> GetErrorDefinitions()
        {
            return application.GetErrorDefinitions();
        }

        public override IReadOnlyCollection<EventDefinition> GetEventDefinitions()
        {
            return application.GetEventDefinitions();
        }
    }
}
