using System.Text;

namespace PRIDETIX.SqlRaceDistribution.Messaging.Workflow
{
    /// <summary>
    /// A test distribution: one short message sent to a server's distribution service, which
    /// answers by ending the dialogue.
    /// </summary>
    public class TestDistributionDefinition
    {
        public DistributionType Type => DistributionType.Test;

        /// <summary>
        /// The message body, naming the server that sends it.
        /// </summary>
        public byte[] CreateMessage(string senderName) => Encoding.Unicode.GetBytes("Test message from " + senderName);
    }
}
