/*
 * COM-visible connection states numbered 0 to 11; the unset default is Checking, and since COM
 * callers see these numbers, renumbering would change their meaning.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    [ComVisible(true), Guid("2A23381F-E7A4-4E5C-8AD0-B4E6FDC5760B")]
    public enum ConnectionState
    {
        Checking = 0,
        AccessDeniedUnauthorized = 1,
        AccessDeniedForbidden = 2,
        ConnectedReadWrite = 3,
        ConnectedReadOnly = 4,
        NotAvailable = 5,
        Unloaded = 6,
        Connecting = 7,
        Connected = 8,
        Disconnecting = 9,
        Disconnected = 10,
        Faulted = 11
    }
}
