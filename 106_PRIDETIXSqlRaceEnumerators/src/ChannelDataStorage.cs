/*
 * Three storage kinds valued 0 to 2; reordering members changes their numbers.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum ChannelDataStorage
{
    SqlServerFilestream,
    SsnxFile,
    Blob
}
