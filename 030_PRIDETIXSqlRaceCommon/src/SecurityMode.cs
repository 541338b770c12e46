/*
 * Authentication modes: Windows authentication, mixed mode, or an Unknown fallback.
 */
namespace PRIDETIX.SqlRace.Common
{
    public enum SecurityMode
    {
        WindowsAuthentication,
        MixedMode,
        Unknown
    }
}
