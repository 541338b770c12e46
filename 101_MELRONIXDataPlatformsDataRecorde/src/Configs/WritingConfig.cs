using System.Collections.Generic;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;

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
        Dictionary<string, string> sessionDetails = null,
        SessionFormat? sessionFormat = null,
        string recordingFolder = null,
        string temporaryRecordingFolder = null,
        bool? useTemporaryRecordingFolder = null,
        bool? recordVpsSessions = null)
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
        // Sessions go to the database of the connection string unless session files are asked
        // for; session files are written in the recording folder, or first in the temporary one
        // when that is chosen, and moved to the recording folder when they end.
        SessionFormat = sessionFormat ?? SessionFormat.Database;
        RecordingFolder = recordingFolder ?? @"C:\DorroTor Applied";
        TemporaryRecordingFolder = temporaryRecordingFolder ?? Path.GetTempPath();
        UseTemporaryRecordingFolder = useTemporaryRecordingFolder ?? false;
        RecordVpsSessions = recordVpsSessions ?? false;
    }

    public string ConnectionString { get; }

    public bool UseStreamApiSessionIdentifier { get; }

    public string SessionIdentifierText { get; }

    public bool UseStreamApiSessionDetails { get; }

    public Dictionary<string, string> SessionDetails { get; }

    public SessionFormat SessionFormat { get; }

    /// <summary>
    /// May hold the session's placeholders (for example "%y%m%d"), resolved against the session
    /// when its file is moved there.
    /// </summary>
    public string RecordingFolder { get; }

    public string TemporaryRecordingFolder { get; }

    public bool UseTemporaryRecordingFolder { get; }

    /// <summary>
    /// Whether the virtual ("VIRT") results of a stream are recorded in sessions that are not
    /// virtual sessions themselves.
    /// </summary>
    public bool RecordVpsSessions { get; }
}
