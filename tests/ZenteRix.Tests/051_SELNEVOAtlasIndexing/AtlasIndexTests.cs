using System;
using System.IO;
using SELNEVO.Atlas.Indexing;
using SELNEVO.Atlas.Indexing.Util;
using Xunit;

namespace ZenteRix.Tests.P051
{
    public class AtlasIndexTests
    {
        [Fact]
        public void BuildsIndexOfCfgAndPgvFiles_AndHandlerReadsItBackFromItsFile()
        {
            var root = Path.Combine(Path.GetTempPath(), "p051-" + Guid.NewGuid().ToString("N"));
            try
            {
                // The strategies key a file by its name without extension, for ".cfg" and ".pgv" only.
                Directory.CreateDirectory(Path.Combine(root, "data", "sub"));
                var cfg = Path.Combine(root, "data", "CarA.cfg");
                var pgv = Path.Combine(root, "data", "sub", "CarA.pgv");
                File.WriteAllText(cfg, "cfg");
                File.WriteAllText(pgv, "pgv");
                // A .txt file is never indexed, so CarB must come back null.
                File.WriteAllText(Path.Combine(root, "data", "CarB.txt"), "other");
                var indexPath = Path.Combine(root, "index", "atlas.index");
                // Write needs the index folder; only the handler test leaves creating it to the
                // handler.
                Directory.CreateDirectory(Path.GetDirectoryName(indexPath));

                var index = new AtlasIndex(indexPath, new[] { Path.Combine(root, "data") });
                index.Build();
                // Lookup gives no defined order across folders, so both lists are compared sorted.
                Assert.Equal(new[] { cfg, pgv }, Sorted(index.Lookup("CarA")));
                Assert.Null(index.Lookup("CarB"));
                index.Write();

                using (var handler = new AtlasIndexHandler(indexPath))
                {
                    string[] found = null;
                    // The handler loads the file asynchronously. The 10 s deadline bounds the
                    // polling when nothing loads.
                    var deadline = DateTime.UtcNow.AddSeconds(10);
                    while ((found = handler.Lookup("CarA")) == null && DateTime.UtcNow < deadline)
                    {
                        System.Threading.Thread.Sleep(20);
                    }
                    Assert.Equal(new[] { cfg, pgv }, Sorted(found));
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Fails on null first, then sorts ordinally in place and returns the same array.
        /// </summary>
        private static string[] Sorted(string[] paths)
        {
            Assert.NotNull(paths);
            Array.Sort(paths, StringComparer.Ordinal);
            return paths;
        }
    }
}
