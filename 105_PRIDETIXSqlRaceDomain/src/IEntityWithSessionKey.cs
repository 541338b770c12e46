/*
 * Lets an entity expose a settable session key.
 */
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    public interface IEntityWithSessionKey
    {
        SessionKey SessionKey { get; set; }
    }
}
