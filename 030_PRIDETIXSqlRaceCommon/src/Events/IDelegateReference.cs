using System;

namespace PRIDETIX.SqlRace.Common.Events
{
    /// <summary>
    /// A reference to a delegate.
    /// </summary>
    public interface IDelegateReference
    {
        /// <summary>
        /// Gets the <see cref="Delegate"/> (the target) referenced.
        /// </summary>
        /// <value>The <see cref="Delegate"/> (the target) referenced.</value>
        Delegate Target { get; }
    }
}
