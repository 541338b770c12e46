using System;
using System.IO;
using System.Xml.Serialization;
using CDSimClient.Interop;
using CDSimClient.Interop.Pcu;
using Xunit;

namespace ZenteRix.Tests.P077
{
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own file, which Dispose removes.
    /// </summary>
    public class PcuDashInfoSerializerTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "p077-" + Guid.NewGuid().ToString("N") + ".xml");

        public void Dispose() => File.Delete(path);

        [Fact]
        public void LoadPcuDashInfos_ReadsBackTheDashesWritten()
        {
            var written = new PcuDashInfos();
            written.PcuDashInfosList.Add(new PcuDashInfo { DisplayName = "Dash B", Order = 2, RawFileExtension = ".rawb", SimulatorHostPath = "host.exe", PCUSimulatorFirmwarePath = "b.fw", DrawShiftLights = false });
            written.PcuDashInfosList.Add(new PcuDashInfo { DisplayName = "Dash A", Order = 1, RawFileExtension = ".rawa", SimulatorHostPath = "host.exe", PCUSimulatorFirmwarePath = "a.fw", DrawShiftLights = true });
            using (var stream = File.Create(path))
            {
                // Writing with a plain XmlSerializer checks the loader against the standard XML
                // form, independently of the loader's own code.
                new XmlSerializer(typeof(PcuDashInfos)).Serialize(stream, written);
            }

            var read = new PcuDashInfoSerializer(path).LoadPcuDashInfos().PcuDashInfosList;

            // Dashes come back in file order, not sorted by Order: "Dash B" with Order 2 stays
            // first.
            Assert.Equal(2, read.Count);
            Assert.Equal(("Dash B", 2, ".rawb", "host.exe", "b.fw", false),
                (read[0].DisplayName, read[0].Order, read[0].RawFileExtension, read[0].SimulatorHostPath, read[0].PCUSimulatorFirmwarePath, read[0].DrawShiftLights));
            Assert.Equal(("Dash A", 1, ".rawa", "a.fw", true),
                (read[1].DisplayName, read[1].Order, read[1].RawFileExtension, read[1].PCUSimulatorFirmwarePath, read[1].DrawShiftLights));
        }

        // A file that is not XML, or whose dashes share a name (the callers key them by name),
        // gives no dashes.
        [Theory]
        [InlineData("not xml")]
        [InlineData("<PcuDashInfos><PcuDashInfosList><PcuDashInfo><DisplayName>X</DisplayName><RawFileExtension>.r</RawFileExtension></PcuDashInfo><PcuDashInfo><DisplayName>X</DisplayName><RawFileExtension>.s</RawFileExtension></PcuDashInfo></PcuDashInfosList></PcuDashInfos>")]
        public void LoadPcuDashInfos_GivesNoDashesForABadFile(string contents)
        {
            // Each case replaces the whole file, so nothing from another case is read.
            File.WriteAllText(path, contents);

            var read = new PcuDashInfoSerializer(path).LoadPcuDashInfos().PcuDashInfosList;

            // A bad file gives an empty list rather than an exception.
            Assert.Empty(read);
        }
    }
}
