/*
 * Three delete options; NoSessionDelete is 0, so it is the default value.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum DeleteSessionOption
{
    NoSessionDelete,
    RecordedSessions,
    SQLiteDatabase
}
