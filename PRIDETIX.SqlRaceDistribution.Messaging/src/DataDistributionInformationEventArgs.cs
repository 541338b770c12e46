using System;

namespace PRIDETIX.SqlRaceDistribution.Messaging
{
    /// <summary>
    /// Carries updated distribution information.
    /// </summary>
    public class DataDistributionInformationEventArgs : EventArgs
    {
        /// <summary>
        /// The information is stored as given, and null is accepted.
        /// </summary>
        public DataDistributionInformationEventArgs(DataDistributionInformation information)
        {
            Information = information;
        }

        public DataDistributionInformation Information { get; }
    }
}
