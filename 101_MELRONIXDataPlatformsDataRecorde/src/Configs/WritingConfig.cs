using System.Collections.Generic;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Configs;

/// <summary>
/// Every argument is optional, and null selects the default. Passing null explicitly cannot be told
/// apart from leaving it out.
/// </summary>
public class WritingConfig
{
    public WritingConfig(
        string connectionString = null,
        bool? useStreamApiSessionIdentifier = null,
        string sessionIdentifierText = null,
        bool? useStreamApiSessionDetails = null,
        Dictionary<string, string> sessionDetails = null)
    {
        ConnectionString = connectionString
            ?? @"DbEngine=SQLite;Data Source=C:\DorroTor Applied\StreamAPIDemo.ssndb;PRAGMA journal_mode=WAL;";
        // Both stream flags default to true when not given.
        UseStreamApiSessionIdentifier = useStreamApiSessionIdentifier ?? true;
        // The percent placeholders are kept as plain text here. Nothing in this class expands
        // them.
        SessionIdentifierText = sessionIdentifierText ?? "%y%m%d%H%M%S";
        UseStreamApiSessionDetails = useStreamApiSessionDetails ?? true;
        // A caller-supplied dictionary replaces these defaults entirely, with no merging. Keys the
        // caller leaves out are simply absent.
        SessionDetails = sessionDetails ?? new Dictionary<string, string>
        {
            { "Session Description", "" },
            { "Session Name", "%r %n" },
            { "Session Number", "R1" },
            { "Driver", "" },
            { "Car", "" },
            { "Engine Description", "" },
            { "Circuit", "" },
            { "Weather", "" },
            { "Race/Test", "" },
            { "Pit Lane Trigger", "None" },
            { "Lap Trigger Offset", "" },
            { "Note 1", "" },
            { "Note 2", "" },
            { "ECU Version", "" },
            { "ECU Serial No.", "" },
            { "Unit Data Source", "" },
            { "Extra Notes", "" },
            { "Chassis Number", "" },
            { "Date of Recording", "%d/%m/%Y" }
        };
    }

    public string ConnectionString { get; }

    public bool UseStreamApiSessionIdentifier { get; }

    public string SessionIdentifierText { get; }

    public bool UseStreamApiSessionDetails { get; }

    public Dictionary<string, string> SessionDetails { get; }
}
