namespace PRIDETIX.SqlRace.Domain.Functions
{
    using System;

    /// <summary>
    /// A dependency to an output function parameter has been found
    /// </summary>
    internal sealed class FunctionParameterDependencyDiscoveredEventArgs : EventArgs
    {
        private readonly Guid functionInstanceIdentifier;

        /// <summary>
        /// The value is stored as given; Guid.Empty is not rejected.
        /// </summary>
        public FunctionParameterDependencyDiscoveredEventArgs(Guid functionInstanceIdentifier)
        {
            this.functionInstanceIdentifier = functionInstanceIdentifier;
        }

        /// <summary>
        /// Identifies the function parameter that a function parameter depends on
        /// </summary>
        public Guid FunctionInstanceIdentifier
        {
            get
            {
                return functionInstanceIdentifier;
            }
        }
    }
}
