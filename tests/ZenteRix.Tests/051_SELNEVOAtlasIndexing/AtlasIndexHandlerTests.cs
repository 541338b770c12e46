using System;
using System.IO;
using System.Threading;
using SELNEVO.Atlas.Indexing;
using SELNEVO.Atlas.Indexing.Util;
using Xunit;

namespace ZenteRix.Tests.P051
{
    public class AtlasIndexHandlerTests
    {
        [Fact]
        public void HandlerLoadsAnIndexMovedIntoPlaceAsTheSchedulerWritesIt()
        {
            var root = Directory.CreateTempSubdirectory("p051-").FullName;
            try
            {
                var cfg = Path.Combine(root, "CarA.cfg");
                File.WriteAllText(cfg, "cfg");
                var indexPath = Path.Combine(root, "index", "atlas.index");

                // The handler exists before the index file does. The test never creates the index
                // folder, yet the move into it succeeds.
                using (var handler = new AtlasIndexHandler(indexPath))
                {
                    // Like AtlasIndexScheduler.RefreshIndex: built in a temporary file elsewhere, then moved into place.
                    var tmp = Path.Combine(root, "atlas.tmp");
                    // root is the search folder, so CarA.cfg is indexed. The temporary atlas.tmp
                    // is not a .cfg or .pgv file.
                    var index = new AtlasIndex(tmp, new[] { root });
                    index.Build();
                    index.Write();
                    File.Move(tmp, indexPath);

                    // The handler picks the moved file up on its own thread, so the lookup is
                    // polled for up to 5 s.
                    var deadline = DateTime.UtcNow.AddSeconds(5);
                    while (handler.Lookup("CarA") == null && DateTime.UtcNow < deadline)
                    {
                        Thread.Sleep(20);
                    }
                    Assert.Equal(new[] { cfg }, handler.Lookup("CarA"));
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
