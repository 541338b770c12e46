using System;
using System.IO;
using SELNEVO.Indexing.Components;
using SELNEVO.Atlas.Indexing.Components;
using Xunit;

namespace ZenteRix.Tests.P076
{
    public class IndexBuilderTests
    {
        [Fact]
        public void MissingRootIsSkipped_OtherRootsStillIndexed()
        {
            var root = Path.Combine(Path.GetTempPath(), "p076-" + Guid.NewGuid().ToString("N"));
            try
            {
                Directory.CreateDirectory(root);
                var cfg = Path.Combine(root, "Engine.cfg");
                File.WriteAllText(cfg, "cfg");

                // The missing root is listed first, so skipping it must not stop the roots after
                // it from being indexed.
                var index = new IndexBuilder(new[] { Path.Combine(root, "missing"), root }, new CFGIndexStrategy()).Build();

                Assert.Single(index);
                // Entries are keyed by file name without extension.
                Assert.Equal(new[] { cfg }, index["Engine"]);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
