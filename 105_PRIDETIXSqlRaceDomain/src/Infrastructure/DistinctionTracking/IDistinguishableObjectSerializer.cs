/*
 * Converts IDistinguishable items to and from a content type; deserialization takes a factory that
 * maps a Guid to an instance.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DistinctionTracking;
internal interface IDistinguishableObjectSerializer<TDistinguishable, TContent>
    where TDistinguishable : IDistinguishable
{
    TDistinguishable FromSerializedContent(TContent content, Func<Guid, TDistinguishable> instanceFactory);

    TContent ToSerializedContent(TDistinguishable item);
}
