/*
 * Exposes the message type and version pair that picks out this serializer.
 */
namespace PRIDETIX.SqlRace.Messaging.Interface;

internal interface ISelectableSerializer
{
    SerializerSelector selector { get; }
}
