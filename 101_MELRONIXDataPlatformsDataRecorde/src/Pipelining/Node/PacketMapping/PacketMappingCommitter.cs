using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Contracts;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Dto;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Node.PacketMapping;

/// <summary>
/// Commits one session's handled packets by passing their DTOs down the pipeline; the session's
/// end goes down as a session end DTO, after everything handled before it.
/// </summary>
internal class PacketMappingCommitter : ISqlRaceDataCommitterBuffer
{
    private readonly string dataSource;
    private readonly string sessionKey;
    private readonly Action<IReadOnlyList<ISqlRaceDto>> forward;

    public PacketMappingCommitter(string dataSource, string sessionKey, Action<IReadOnlyList<ISqlRaceDto>> forward)
    {
        this.dataSource = dataSource;
        this.sessionKey = sessionKey;
        this.forward = forward;
    }

    public event EventHandler<string> SessionStopped;

    public void Handle(PacketContainerHandleResult packetContainerHandleResult)
    {
        if (packetContainerHandleResult.Values.Count > 0)
        {
            forward(packetContainerHandleResult.Values);
        }

        if (packetContainerHandleResult.ResultType == HandleResultType.EndSessionResult)
        {
            ForceStop();
        }
    }

    public void ForceStop()
    {
        forward(new ISqlRaceDto[] { new SqlRaceSessionEndDto(dataSource, sessionKey) });
        SessionStopped?.Invoke(this, sessionKey);
    }
}
