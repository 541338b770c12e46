/*
 * Licensing enumerations; ILicense returns LicenseStatus from GetStatus and LicenseAccess from
 * GetAppIdAccess.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators
{
#pragma warning disable 1591
    internal enum LicenseAccess
    {
        Always,
        Blocked,
        Restricted
    }

    internal enum LicenseDevice
    {
        Ethernet,
        Dongle
    }

    internal enum LicenseStatus
    {
        Validated,
        Invalid,
        Expired
    }
#pragma warning restore 1591
}
