using Xunit;
using ZenteRix.Platform.Data;

namespace ZenteRix.Tests.Platform
{
    public sealed class CStyleStringFormatConverterTests
    {
        [Theory]
        [InlineData("%5.2f", "{0,5:F2}", TransformInputType.FloatingPoint)]
        [InlineData("%03d", "{0:D3}", TransformInputType.Integer)]
        [InlineData("Lap %d {x} 100%%", "Lap {0} {{x}} 100%", TransformInputType.Integer)]
        public void CStyleFormatBecomesACompositeFormatAndInputType(string formatString, string expectedFormat, TransformInputType expectedInputType)
        {
            Assert.True(new CStyleStringFormatConverter().TryConvert(formatString, out var conversion));

            Assert.Equal(expectedFormat, conversion.Format);
            Assert.Equal(expectedInputType, conversion.Transform.TransformInputType);
        }

        [Fact]
        public void TextWithoutOneConversionIsNotConverted()
        {
            // Only text with exactly one conversion converts: none here, and two in the next line.
            Assert.False(new CStyleStringFormatConverter().TryConvert("{0:F2}", out _));
            Assert.False(new CStyleStringFormatConverter().TryConvert("%d..%d", out _));
        }
    }
}
