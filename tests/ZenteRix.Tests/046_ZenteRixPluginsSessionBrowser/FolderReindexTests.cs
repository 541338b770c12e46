using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Client.Platform.Sessions;
using ZenteRix.Tests.ClientPlatform;

namespace ZenteRix.Tests.P046
{
    /// <summary>
    /// The browser's "Reindex folder": an indexed folder keeps the sessions of its files as last read, with the stage of
    /// each file read reported to the browser's progress; reindexing a folder inside it through the program's browser
    /// controller reads its files again, so a session written since is kept.
    /// </summary>
    public class FolderReindexTests
    {
        [Fact]
        public async Task ReindexedFolderKeepsTheSessionOfAFileWrittenSinceItWasRead()
        {
            var root = Directory.CreateTempSubdirectory("p046-").FullName;
            try
            {
                var runs = Directory.CreateDirectory(Path.Combine(root, "runs")).FullName;
                SessionLoadingTests.WriteSession(Path.Combine(runs, "a.ssn2"));
                var watcher = new FileSessionWatcherService(new ConfigurationService(Path.Combine(root, "settings.xml")));
                watcher.WatchFolder(root, "Runs", false);
                var indexed = watcher.FolderConnections.Single();
                var progress = new ProgressSessionProcessingStatusUpdate(new SignalBus());
                var stages = new List<(SessionProcessingStatus, int, int)>();
                progress.StatusUpdate += (s, e) => stages.Add((e.Status, e.NumberOfFilesProcessed, e.NumberOfFilesToProcess));

                Assert.Single(await indexed.GetRootSessionSummaries(null, CancellationToken.None, progress));
                Assert.Equal(new[] { (SessionProcessingStatus.ProcessingNewSession, 1, 1) }, stages);

                var later = Path.Combine(runs, "b.ssn2");
                SessionLoadingTests.WriteSession(later);
                var laterKey = SqlRaceConnections.FindSessions(SqlRaceConnections.ForFile(later)).Single().Key;
                Assert.Null(indexed.GetSessionSummary(laterKey));

                var controller = new SessionBrowserController(null, null, null, new Lazy<IFileSessionWatcherService>(() => watcher));
                await controller.ReindexFolder(runs, CancellationToken.None);

                Assert.Equal(later, indexed.GetSessionSummary(laterKey).FileSessionPath);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
