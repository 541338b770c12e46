/*
 * Leaf pipeline node that passes each DTO in an incoming batch, in order, to a session writer. It
 * republishes the writer's completion events through the node's own Publish, so downstream
 * listeners learn when a session finishes writing.
 */
using MELRONIX.DataPlatforms.Core.Pipelining.SyncPipelining;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Dto;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Abstractions.Writers;
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Node.SqlRaceWriterNode;

internal class SqlRaceWriterNode : SyncLeafNode<IReadOnlyList<ISqlRaceDto>>
{
    private readonly ISqlRaceSessionWriter sqlRaceWriter;
    
    public SqlRaceWriterNode(ISqlRaceSessionWriter sqlRaceWriter) : base(null)
    {
        this.sqlRaceWriter = sqlRaceWriter;
        
        // Subscribing in the constructor forwards completion events for the node's whole lifetime;
        // nothing in this class unsubscribes.
        this.sqlRaceWriter.SqlRaceSessionWritingComplete += OnSqlRaceSessionWritingComplete;
    }
    
    private void OnSqlRaceSessionWritingComplete(object? sender, SqlRaceSessionWritingCompleteEventArgs e)
    {
        Publish(e);
    }

    public override void Process(IReadOnlyList<ISqlRaceDto> input)
    {
        foreach (var sqlRaceDto in input)
        {
            sqlRaceWriter.TryWrite(sqlRaceDto);
        }
    }
}
