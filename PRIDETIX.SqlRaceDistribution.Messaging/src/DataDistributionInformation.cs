using System.Collections.Generic;

namespace PRIDETIX.SqlRaceDistribution.Messaging
{
    /// <summary>
    /// The distribution state of one database: its routes to other servers, each as
    /// "&lt;route name&gt; &lt;address&gt;" (route names are "DistributionTo" and the server key).
    /// </summary>
    public class DataDistributionInformation
    {
        public List<string> Routes { get; } = new List<string>();
    }
}
