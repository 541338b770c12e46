namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Processing state of a configuration set file, from NotStarted to one of the two Completed
/// states.
/// </summary>
public enum ConfigurationSetProcessingStatus
{
    NotStarted, // the file processing has not started
    InProgress, // the file is currently in progress
    Completed, // the file was completed successfully
    CompletedWithError // the file has completed, with errors
}
