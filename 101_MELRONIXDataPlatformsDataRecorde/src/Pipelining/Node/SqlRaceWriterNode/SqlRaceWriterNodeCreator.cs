/*
 * Builds a writer node around one composite SqlRaceWriter that holds a separate writer for each
 * kind of data. All of those writers share the context's session wrapper provider and logger.
 */
using MELRONIX.DataPlatforms.DataRecorder.SqlRace.Writers;

namespace MELRONIX.DataPlatforms.DataRecorder.SqlRace.Pipelining.Node.SqlRaceWriterNode;

internal class SqlRaceWriterNodeCreator
{
    private readonly ISqlRaceWriterContext context;

    public SqlRaceWriterNodeCreator(ISqlRaceWriterContext context)
    {
        this.context = context;
    }
    
    public SqlRaceWriterNode Create()
    {
       // Each call builds a fresh set of writers, so nodes made by separate Create calls share no
       // writer objects, only whatever state the context's provider and logger hold.
       return  new SqlRaceWriterNode(new SqlRaceWriter(new EventSqlRaceWriter(context.ClientSessionWrapperProvider, context.Logger), new PeriodicSqlRaceWriter(context.ClientSessionWrapperProvider, context.Logger), new RowSqlRaceWriter(context.ClientSessionWrapperProvider, context.Logger), 
           new MarkerSqlRaceWriter(context.ClientSessionWrapperProvider, context.Logger), new LapSqlRaceWriter(context.ClientSessionWrapperProvider,context.Logger, 10), new ErrorSqlRaceWriter(context.ClientSessionWrapperProvider, context.Logger), new RawCanSqlRaceWriter(context.ClientSessionWrapperProvider, context.Logger),
           new SynchroSqlRaceWriter(context.ClientSessionWrapperProvider, context.Logger), context.Logger));
    }
}
