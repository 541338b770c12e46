namespace PRIDETIX.SqlRaceDistribution.Messaging.Base
{
    /// <summary>
    /// Names of the SQL Server objects that distribution sets up. Objects that belong to one server
    /// carry its key: the server name with '\' replaced by '_' (e.g. "HOST\INST" gives "HOST_INST").
    /// </summary>
    internal static class DistributionNames
    {
        public const string EndpointName = "ServiceBrokerEndPoint";
        public const string CertificatePrefix = "EndPointCertificate";
        public const string LoginPrefix = "DistributionLogin";
        /// <summary>
        /// Fourteen characters: a route's server key is its name from the fifteenth character on.
        /// </summary>
        public const string RoutePrefix = "DistributionTo";
        public const string ServicePrefix = "//SqlRaceDistribution/Service/";
        public const string QueueName = "SqlRaceDistributionQueue";
        public const string ContractName = "//SqlRaceDistribution/Contract";
        public const string MessageTypeName = "//SqlRaceDistribution/Message";
        public const string EndDialogMessageTypeName = "http://schemas.microsoft.com/SQL/ServiceBroker/EndDialog";
        public const string ErrorMessageTypeName = "http://schemas.microsoft.com/SQL/ServiceBroker/Error";

        public static string ServerKey(string serverName) => serverName.Replace('\\', '_');

        public static string Certificate(string serverKey) => CertificatePrefix + serverKey;

        public static string Login(string serverKey) => LoginPrefix + serverKey;

        public static string Route(string serverKey) => RoutePrefix + serverKey;

        public static string Service(string serverKey) => ServicePrefix + serverKey;
    }
}
