using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.EventFilterDisplay.EVMHelper;
using ZenteRix.Plugins.EventFilterDisplay.ViewModel;

namespace ZenteRix.Tests.P007
{
    public class EvmFileHelperTests
    {
        // A versioned event mask file: marker and its null, set version, application ids, then the id map
        // (map version 1, application id, masked event ids as MFC short strings).
        private static string WriteEvmFile(uint setVersion)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".evm");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("CTEcuEventSet_Versioned"));
                writer.Write((byte)0);
                writer.Write(setVersion);
                // The application id count is an Int32, and each id after it is a UInt16.
                writer.Write(2);
                writer.Write((ushort)0x10);
                writer.Write((ushort)0x22);
                writer.Write(1u);
                // The map holds a single application, and that application has two masked event
                // ids.
                writer.Write(1);
                writer.Write((ushort)0x10);
                writer.Write(2);
                foreach (var eventId in new[] { "1A", "2B0" })
                {
                    // An MFC short string is a single length byte followed by the ASCII
                    // characters.
                    writer.Write((byte)eventId.Length);
                    writer.Write(Encoding.ASCII.GetBytes(eventId));
                }
            }

            return path;
        }

        [Theory]
        [InlineData(1u, false)]
        [InlineData(2u, true)]
        public void ImportReadsTheApplicationIdsAndMaskedEventsOfAVersionedFile(uint version, bool unknownEventsMasked)
        {
            var path = WriteEvmFile(version);
            try
            {
                var evm = EvmFileHelper.ImportEvmFile(path);

                Assert.Equal(new ushort[] { 0x10, 0x22 }, evm.ApplicationIds);
                Assert.Equal(new[] { "1A", "2B0" }, evm.ApplicationIdsToMaskedEventIds[0x10]);
                // 0x22 is listed as an application but has no masked events, so the map holds only
                // 0x10.
                Assert.Single(evm.ApplicationIdsToMaskedEventIds);
                Assert.Equal(unknownEventsMasked, evm.UnknownEventsMasked);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ExportedFilterNamesComeBackUnchangedOnImport()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                // The names contain &, < and >, so the round trip checks that XML escaping is
                // undone on import.
                EventFilterFileHelper.ExportEventFilter(path, new Dictionary<string, ISet<string>> { ["Brakes & <Tyres>"] = new HashSet<string> { "Lock & slide" } }, new SignalBus(), "Display");

                Assert.Equal(new[] { "Lock & slide" }, EventFilterFileHelper.ImportFile(path)["Brakes & <Tyres>"]);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
