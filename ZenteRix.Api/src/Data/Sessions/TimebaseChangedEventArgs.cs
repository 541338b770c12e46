using System;

namespace ZenteRix.Api.Data.Sessions
{
    public sealed class TimebaseChangedEventArgs : EventArgs
    {
        public TimebaseChangedEventArgs(IDataRange timebase)
        {
            Timebase = timebase;
        }

        /// <summary>
        /// The time base of the composite session given.
        /// </summary>
        public TimebaseChangedEventArgs(IDataRange timebase, ICompositeSessionController compositeSessionController)
            : this(timebase)
        {
            CompositeSessionController = compositeSessionController;
        }

        public IDataRange Timebase { get; }

        /// <summary>
        /// The composite session whose time base changed; null when not given.
        /// </summary>
        public ICompositeSessionController CompositeSessionController { get; }
    }
}
