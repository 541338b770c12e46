using System;
using Xunit;
using ZenteRix.Plugins.WaveformDisplay.Graphics;

namespace ZenteRix.Tests.P057
{
    /// <summary>
    /// The waveform's trace highlighter: flash mode blinks the selected traces once per 400 ms of update time.
    /// </summary>
    public class TraceHighlighterTests
    {
        [Fact]
        public void FlashTogglesTheSelectedTracesOnlyWhenItsIntervalHasPassed()
        {
            var highlighter = new TraceHighlighter();
            var selected = new[] { Guid.NewGuid() };

            // The new selection is reported at once, though the first blink is not due yet.
            Assert.True(highlighter.Update(TimeSpan.Zero, HighlightMode.Flash, 100, selected));
            Assert.Equal(255, highlighter.SelectedParametersAlpha);

            Assert.False(highlighter.Update(TimeSpan.FromMilliseconds(300), HighlightMode.Flash, 100, selected));
            Assert.Equal(255, highlighter.SelectedParametersAlpha);

            Assert.True(highlighter.Update(TimeSpan.FromMilliseconds(100), HighlightMode.Flash, 100, selected));
            Assert.Equal(0, highlighter.SelectedParametersAlpha);

            Assert.True(highlighter.Update(TimeSpan.FromMilliseconds(400), HighlightMode.Flash, 100, selected));
            Assert.Equal(255, highlighter.SelectedParametersAlpha);
            Assert.Equal(255, highlighter.NonSelectedParametersAlpha);
        }
    }
}
