namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Outcome of resolving the configuration set that a parameter set depends on.
/// </summary>
public enum ConfigResolutionStatus
{
    FileNotFound, // file not found but was expected (ACQ was queried for the CfgX file that is needed to deserialized a Parameter-Set from an MAT-File),
    ProcessedSuccessfully,
    Failed,
    FromUnitNotRequired, // CfgX file for an unit is not required since that Unit is not being used in the SqlRace-File-Group
    DeserializedSuccessfully
}
