using System.IO;
using ZenteRix.Api.Configuration;
using ZenteRix.Plugins.Recorders.Configuration;
using Xunit;

namespace ZenteRix.Tests.P052
{
    /// <summary>
    /// The recorders' decoder DLL of each data stream is kept in the legacy settings: the defaults name
    /// the standard decoder for streams 0 to 15, a saved path replaces its stream's and is read back by a
    /// later start, and the stream after the last one reads as absent (which ends the settings page's list).
    /// </summary>
    public class DecodeDllPathsTests
    {
        [Fact]
        public void EachStreamKeepsItsDecoderDllAcrossStarts()
        {
            var file = Path.Combine(Directory.CreateTempSubdirectory("p052-").FullName, "legacy.xml");
            var paths = new DecodeDllPathsConfigurationService(new LegacyConfigurationService(file));
            paths.SetDefaultValues();
            paths.SavePath(3, "CustomDLLs\\Stream3Decoder.dll");
            paths.SaveDebugDecodeDll(true);

            var reread = new DecodeDllPathsConfigurationService(new LegacyConfigurationService(file));
            reread.SetDefaultValues();
            Assert.True(reread.GetPath(3, out var code, out var path));
            Assert.Equal(("Stream 03", "CustomDLLs\\Stream3Decoder.dll"), (code, path));
            Assert.True(reread.GetPath(15, out _, out var last));
            Assert.Equal(DecodeDllPathsConfigurationService.DefaultDll, last);
            Assert.False(reread.GetPath(16, out _, out var none));
            Assert.Null(none);
            Assert.True(reread.GetDebugDecodeDll());
        }
    }
}
