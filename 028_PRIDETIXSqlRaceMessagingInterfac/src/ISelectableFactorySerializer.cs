/*
 * A selectable serializer that can build a new serializer for a given message version.
 */
namespace PRIDETIX.SqlRace.Messaging.Interface
{
    internal interface ISelectableFactorySerializer : ISelectableSerializer
    {
        ISelectableSerializer BuildNewWith(MessageVersion version);
    }
}
