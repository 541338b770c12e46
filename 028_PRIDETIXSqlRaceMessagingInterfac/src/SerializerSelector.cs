/*
 * Value-type pair of message type and version, the key an ISelectableSerializer exposes. Its
 * default value pairs type 0 (FindSessions) with Version0, and equality compares both fields.
 */
namespace PRIDETIX.SqlRace.Messaging.Interface;

internal struct SerializerSelector
{
    public SerializerSelector(MessageEntityType messageEntityType, MessageVersion messageVersion)
    {
        MessageEntityType = messageEntityType;
        MessageVersion = messageVersion;
    }

    public MessageVersion MessageVersion { get; }
    public MessageEntityType MessageEntityType { get; }

    public override string ToString()
    {
        return $"MessageEntityType {MessageEntityType} ({MessageEntityType}) MessageVersion {MessageVersion}";
    }
}
