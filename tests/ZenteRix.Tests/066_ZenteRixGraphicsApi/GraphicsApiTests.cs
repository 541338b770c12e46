using System.Threading;
using ZenteRix.Graphics.Api;
using ZenteRix.Graphics.Api.Geometry;
using Xunit;

namespace ZenteRix.Tests.P066
{
    // 066 is a WPF assembly; these types touch no WPF type, so they run here.
    public class GraphicsApiTests
    {
        [Fact]
        public void Clamp_ClipsLineToRectangle_KeepingItsDirection()
        {
            var rectangle = new GraphicsRectangle(10, 10, 20, 20);

            // Both ends outside: cut at the left and right sides.
            Assert.True(rectangle.Clamp(new GraphicsLine(0, 15, 30, 15), out var clamped));
            Assert.Equal(new GraphicsLine(10, 15, 20, 15), clamped);

            // The same line drawn the other way keeps running right to left.
            Assert.True(rectangle.Clamp(new GraphicsLine(30, 15, 0, 15), out clamped));
            Assert.Equal(new GraphicsLine(20, 15, 10, 15), clamped);

            // Start inside: cut at the side it leaves through.
            Assert.True(rectangle.Clamp(new GraphicsLine(15, 15, 30, 15), out clamped));
            Assert.Equal(new GraphicsLine(15, 15, 20, 15), clamped);

            // A line that passes by is not drawn.
            Assert.False(rectangle.Clamp(new GraphicsLine(0, 0, 5, 30), out clamped));
            Assert.Equal(GraphicsLine.Zero, clamped);
        }

        [Fact]
        public void Clamp_RunsAlongTheLine_FromAStartOnASideOrAcrossTopAndBottom()
        {
            var rectangle = new GraphicsRectangle(10, 10, 20, 20);

            // Starting on the left side, the line is cut where it leaves, not at its start.
            Assert.True(rectangle.Clamp(new GraphicsLine(10, 15, 30, 15), out var clamped));
            Assert.Equal(new GraphicsLine(10, 15, 20, 15), clamped);

            // Down and to the left, through the top and then the bottom side.
            Assert.True(rectangle.Clamp(new GraphicsLine(18, 0, 12, 30), out clamped));
            Assert.Equal(new GraphicsLine(16, 10, 14, 20), clamped);
        }

        [Fact]
        public void FpsCalculator_MeasuresFramesInSeconds()
        {
            var calculator = new FpsCalculator();
            for (int i = 0; i < 5; i++)
            {
                Thread.Sleep(20);
                calculator.OnFrameStart();
                calculator.OnFrameEnd();
            }

            // Frames about 20 ms apart: some 50 frames a second, less the sleeps' overshoot.
            Assert.InRange(calculator.Fps, 10, 55);
            Assert.Equal(5, calculator.TotalFrameCount);
        }
    }
}
