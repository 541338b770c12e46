namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Says whether and how a PGV file applies to a configuration set.
/// </summary>
public enum PgvConfigurationSetStatus
{
    UseConfigurationSet, // PGV file associated with configuration set
    Excluded, // Do not use PGV file for this configuration set
    FileNotFound, // PGV expected for this configuration set but not found
    ProcessingFailed, // PGV file present but could not be processed
    InProgress // PGV file is currently in progress
}
