/*
 * Kinds of value item, numbered 1 to 5, so the default value 0 names no member.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions
{
    public enum ValueItemType
    {
        Periodic = 1,
        Row,
        Synchro,
        Event,
        Error
    }
}
