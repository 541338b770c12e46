using System;
using System.IO;
using Xunit;
using ZenteRix.Api.Exceptions;
using ZenteRix.Platform.Interfaces;
using ZenteRix.Platform.Serialization;

namespace ZenteRix.Tests.Platform
{
    public sealed class JsonFileSerializerTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance keeps parallel runs apart; Dispose deletes it
        /// recursively.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zx-platform-" + Guid.NewGuid().ToString("N"));

        public JsonFileSerializerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void RegisteredExtensionIsWrittenAndReadThroughItsAdapter()
        {
            var serializer = new JsonFileSerializer();
            var adapterRequests = 0;
            serializer.Register("cfg", () =>
            {
                adapterRequests++;
                return new JsonFormatAdapter();
            });
            // An upper-case extension still matches the "cfg" registration.
            var file = Path.Combine(folder, "server.CFG");

            serializer.Serialize(file, new[] { "a", "b" }, false);
            var read = serializer.Deserialize<string[]>(file);

            Assert.Equal(new[] { "a", "b" }, read);
            // The factory is asked once for the write and once for the read, so each operation
            // gets a fresh adapter.
            Assert.Equal(2, adapterRequests);
        }

        [Fact]
        public void FileThatIsNotJsonThrowsTheDeserialisationException()
        {
            var file = Path.Combine(folder, "broken.json");
            File.WriteAllText(file, "{ not json");

            var ex = Assert.Throws<AtlasWorkbookDeserialisationException>(() => new JsonFileSerializer().Deserialize<string[]>(file));

            // The message must name the failing file.
            Assert.Contains(file, ex.Message);
        }
    }
}
