using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using NLog;

namespace ZenteRix.Automation.Api
{
    /// <summary>
    /// Automation server settings.
    /// </summary>
    public static class AutomationSettings
    {
        private const string Category = "General";
        private const string SubCategory = "Automation Service";
        private const string TcpPortSetting = "TcpPortNumber";
        private const string HttpPortSetting = "HttpPortNumber";

        private const String ConfigXPath = "configuration/applicationConfiguration/categories/category[@name = '{0}']/subCategories/subCategory[@name = '{1}']/settings/setting[@name = '{2}']";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly string[] RoamingConfigPaths = { Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DorroTor Applied Technologies", "ATLAS 10", "Configuration", "roaming.user.config" };

        /// <summary>
        /// Defaults are set before the try so that a missing file, bad XML or an unparsable value
        /// still leaves usable ports.
        /// </summary>
        static AutomationSettings()
        {
            HttpPort = 9090;
            NetTcpPort = 9089;

            try
            {
                // Path.Combine joins the roaming application data folder with the fixed folder
                // names and file name in array order.
                var roamingConfigFullPath = System.IO.Path.Combine(RoamingConfigPaths);
                if (!File.Exists(roamingConfigFullPath))
                {
                    // Thrown only to reach the catch below, so a missing file is logged and the
                    // default ports stay.
                    throw new Exception($"'{roamingConfigFullPath}' is not found.");
                }
                var document = XDocument.Load(roamingConfigFullPath);

                // A setting is taken only if present, non-blank, an integer and greater than zero;
                // a value of 0, -1 or "abc" keeps the default.
                if (GetSettingValue(document, Category, SubCategory, TcpPortSetting, out var tcpPortValue) && int.TryParse(tcpPortValue, out var tcpPort) && tcpPort > 0)
                {
                    NetTcpPort = tcpPort;
                }

                if (GetSettingValue(document, Category, SubCategory, HttpPortSetting, out var httpPortValue) && int.TryParse(httpPortValue, out var httpPort) && httpPort > 0)
                {
                    HttpPort = httpPort;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error loading configuration");
            }
        }

        /// <summary>
        /// Gets the port for the WebHttpBinding endpoint.
        /// </summary>
        public static int HttpPort { get; }

        /// <summary>
        /// Gets teh port for the NetTcpBinding endpoint.
        /// </summary>
        public static int NetTcpPort { get; }

        /// <summary>
        /// Gets the service name.
        /// </summary>
        public const string ServiceName = "Atlas10Automation";

        /// <summary>
        /// The base address is the local host as a service will be running there regardless of physical address.
        /// </summary>
        public const string ServiceAddressBase = "127.0.0.1";

        /// <summary>
        /// Gets the NetTcpBinding endpoint.
        /// </summary>
        public const  string NetTcpBinding = "net.tcp://";

        /// <summary>
        /// Gets the WebHttpBinding endpoint.
        /// </summary>
        public const string WebHttpBinding = "http://";

        /// <summary>
        /// Gets the WebHttpBinding with TSL endpoint.
        /// </summary>
        public const string WebHttpsBinding = "https://";

        /// <summary>
        /// The method will return the URI for given binding type, port and service address.
        /// </summary>
        /// <param name="binding"></param>
        /// <param name="port"></param>
        /// <param name="serviceAddress"></param>
        /// <returns></returns>
        public static Uri GetEndPointAddress(string binding, int port, string serviceAddress)
        {
            return new UriBuilder(binding, ServiceAddressBase, port, string.Join("/", ServiceName, serviceAddress)).Uri;
        }

        private static bool GetSettingValue(XNode xml, string category, string subCategory, string setting, out string? value)
        {
            // The three names are inserted into the XPath inside single quotes, so a name holding
            // a quote would break the query.
            var xPath = string.Format(ConfigXPath, category, subCategory, setting);
            var element = xml.XPathSelectElement(xPath);
            var attrib = element?.Attribute("value");
            value = attrib?.Value;
            // Returns false when the element or its value attribute is absent, or the value is
            // empty or whitespace.
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
