/*
 * Converts between a typed message and its DataMessage envelope, in both directions.
 */
namespace PRIDETIX.SqlRace.Messaging.Interface;

internal interface IMessageSerializer : ISelectableSerializer
{
    MessageBase Deserialize(DataMessage data);
    DataMessage Serialize(MessageBase message);
}
