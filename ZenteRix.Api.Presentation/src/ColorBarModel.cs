using System.Collections.Generic;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// A named colour bar: its kind and its segments, from the highest value down.
    /// </summary>
    public sealed class ColorBarModel
    {
        public ColorBarModel(string title, ColorBarType type, IReadOnlyList<ColorBarSegmentModel> segments)
        {
            Title = title;
            Type = type;
            Segments = segments;
        }

        public string Title { get; }

        public ColorBarType Type { get; }

        public IReadOnlyList<ColorBarSegmentModel> Segments { get; }
    }
}
