using System;
using System.IO;
using Xunit;
using ZenteRix.Api.Model;
using ZenteRix.Platform.Serialization;
using ZenteRix.Plugins.Controls.CommonDisplayProperties;

namespace ZenteRix.Tests.ZenteRixApi
{
    public class EntityBaseTests
    {
        /// <summary>
        /// A display's enum setting, saved and reloaded as the workbook is (Json.NET gives it back as a number), is read
        /// as <c>object</c> with an enum default (as 040's snapshot export type is) and comes back as that enum.
        /// </summary>
        [Fact]
        public void EnumSettingReadAsObjectAfterAReloadIsTheEnum()
        {
            var file = Path.Combine(Path.GetTempPath(), "zenterix-api-" + Guid.NewGuid().ToString("N") + ".json");
            var display = new Display { Identity = "display1" };
            display.SetValue("SnapshotExportType", PluginDisplayPropertyOptions.SnapshotExportType.Absolute);
            var serializer = new JsonFileSerializer();
            serializer.Serialize(file, display, false);
            var reloaded = serializer.Deserialize<Display>(file);
            File.Delete(file);

            object value = reloaded.GetValue("SnapshotExportType", (object)PluginDisplayPropertyOptions.SnapshotExportType.RelativeToApplication);

            Assert.Equal(PluginDisplayPropertyOptions.SnapshotExportType.Absolute, value);
        }
    }
}
