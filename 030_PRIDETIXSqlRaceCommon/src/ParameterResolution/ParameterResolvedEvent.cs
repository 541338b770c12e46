/*
 * Pub/sub event type whose payload is a ParameterResolved instance; it adds no behaviour of its
 * own.
 */
using PRIDETIX.SqlRace.Common.Events;

namespace PRIDETIX.SqlRace.Common.ParameterResolution
{
    internal class ParameterResolvedEvent : CompositePresentationEvent<ParameterResolved>
    {
        public ParameterResolvedEvent()
            {
            }
        }
    }
