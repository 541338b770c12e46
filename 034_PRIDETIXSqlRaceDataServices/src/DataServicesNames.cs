/*
 * Defines one public string constant, ModelDataService, shared across this namespace.
 */
namespace PRIDETIX.SqlRace.DataServices
{
    public static class DataServicesNames
    {
        public const string ModelDiscoveryServiceName = "ModelDataService";
    }
}
