/*
 * Wraps a SQL Race recorder as a Service. On initiate and start it calls the recorder before the
 * base step, and on stop it stops the recorder before the base stop.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.Core;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Recorder;

public class SqlRaceRecorderService : Service
{
    private readonly ISqlRaceRecorder sqlRaceRecorder;

    public SqlRaceRecorderService(
        ISqlRaceRecorder sqlRaceRecorder,
        ILogger logger)
        : base("SqlRaceRecorderService", logger)
        => this.sqlRaceRecorder = sqlRaceRecorder;

    protected override void Initiating()
    {
        sqlRaceRecorder.Initialise();
        base.Initiating();
    }

    protected override void Starting()
    {
        sqlRaceRecorder.Start();
        base.Starting();
    }

    protected override void Stopping()
    {
        sqlRaceRecorder.Stop();
        base.Stopping();
    }
}
