using ZenteRix.Api.Core;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A segment of a colour bar: the value it starts at and its colour.
    /// </summary>
    public sealed class ColorBarSegmentModel
    {
        public ColorBarSegmentModel(double value, AtlasColor color)
        {
            Value = value;
            Color = color;
        }

        public double Value { get; }

        public AtlasColor Color { get; }
    }
}
