/*
 * Declares an event whose payload is SpecialFunctionPacketChecksumRegisterEventArgs; it adds no
 * members of its own.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Domain.Events
{
    internal class SpecialFunctionPacketChecksumRegisterEvent : CompositePresentationEvent<SpecialFunctionPacketChecksumRegisterEventArgs>
    {
    }
}
