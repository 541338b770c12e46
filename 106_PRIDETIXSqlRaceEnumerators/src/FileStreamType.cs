namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Unknown is the result for any stored type name that TypeOf does not recognise.
/// </summary>
public enum FileStreamType
{
    // SQL Server objects
    Native,

    // MAT file
    Mat,
    Unknown // Unsupported or unknown type
}
