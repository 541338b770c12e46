using System;
using System.IO;
using Xunit;
using ZenteRix.Plugins.Controls.Helpers;
using static ZenteRix.Plugins.Controls.CommonDisplayProperties.PluginDisplayPropertyOptions;

namespace ZenteRix.Tests.PluginsControls
{
    public sealed class SnapshotFileHelperTests
    {
        [Fact]
        public void FullPathGivenAsFileNameReplacesTheSnapshotsFolder()
        {
            var own = Path.Combine(Path.GetTempPath(), "own", "run.txt");

            // A rooted name after the snapshots folder replaces that folder, as Path.Combine does
            // with a rooted second part.
            var path = SnapshotFileHelper.ProvideAbsolutePath(Path.Combine(Path.GetTempPath(), "Snapshots") + "\\" + own, SnapshotExportType.Absolute);

            Assert.Equal(Path.GetFullPath(own), path);
        }

        [Fact]
        public void RelativeFileNameIsTakenFromTheProgramFolderWhenRelativeToApplication()
        {
            var path = SnapshotFileHelper.ProvideAbsolutePath("Snapshots\\run.txt", SnapshotExportType.RelativeToApplication);

            Assert.Equal(Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "Snapshots", "run.txt")), path);
        }

        [Fact]
        public void FileNameGetsTheExtensionOfTheFormat()
        {
            Assert.Equal("run.xml", SnapshotFileHelper.EnsureFilenameHasCorrectExtension("run.txt", SnapshotFileFormat.Xml));
            // For Csv the expected extension is ".txt", and a missing extension is added.
            Assert.Equal("run.txt", SnapshotFileHelper.EnsureFilenameHasCorrectExtension("run", SnapshotFileFormat.Csv));
        }
    }
}
