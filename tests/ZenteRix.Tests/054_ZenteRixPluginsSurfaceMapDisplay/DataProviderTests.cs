using System.IO;
using Xunit;
using ZenteRix.Plugins.SurfaceMapDisplay.Helpers;

namespace ZenteRix.Tests.P054
{
    public class DataProviderTests
    {
        [Fact]
        public void HeaderRowGivesTheXAxisAndOnlyDataRowsGiveTheYRange()
        {
            var file = Path.GetTempFileName();
            // The first line is skipped. The "z" row gives the X axis 0, 1500 and 3000. Two data
            // rows give ZSize 2, and only their values (0 .. 150) set the Y range.
            File.WriteAllLines(file, new[] { "# map", "z,0,1500,3000", "10,0,50,100", "20,25,75,150" });

            var grid = new DataProvider(null).GetGridlinesDataSet(file);
            File.Delete(file);

            Assert.Equal(new[] { 0.0, 1500, 3000 }, grid.XAxisValues);
            Assert.Equal((0.0, 3000.0), (grid.XMin, grid.XMax));
            Assert.Equal((0.0, 150.0), (grid.YMin, grid.YMax));
            Assert.Equal((3, 2), (grid.XSize, grid.ZSize));
        }
    }
}
