/*
 * Maps a text tag to FileStreamType by exact, case-sensitive match: "native" gives Native, "mat"
 * gives Mat.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public static class FileStreamTypeHelper
{
    private const string SqlServerFileStreamType = "native";
    private const string MatFileStreamType = "mat";

    public static FileStreamType TypeOf(string value)
    {
        switch (value)
        {
            case SqlServerFileStreamType:
                return FileStreamType.Native;
            case MatFileStreamType:
                return FileStreamType.Mat;
            default:
                // Null, empty or differently cased input such as "MAT" lands here.
                return FileStreamType.Unknown;
        }
    }
}
