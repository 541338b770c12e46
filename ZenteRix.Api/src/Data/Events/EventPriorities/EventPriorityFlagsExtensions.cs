using ZenteRix.Api.Core;

namespace ZenteRix.Api.Data.Events.EventPriorities
{
    public static class EventPriorityFlagsExtensions
    {
        private static readonly AtlasColor Orange = new AtlasColor(255, 255, 165, 0);
        private static readonly AtlasColor Gray = new AtlasColor(255, 128, 128, 128);

        /// <summary>
        /// The colour an event box of the priority is drawn in: high red, medium orange, low yellow,
        /// debug grey, no priority white; a box with no event is transparent.
        /// </summary>
        public static AtlasColor ToAtlasColor(this EventPriorityFlags priority)
        {
            switch (priority)
            {
                case EventPriorityFlags.High:
                    return AtlasColors.Red;
                case EventPriorityFlags.Medium:
                    return Orange;
                case EventPriorityFlags.Low:
                    return AtlasColors.Yellow;
                case EventPriorityFlags.Debug:
                    return Gray;
                case EventPriorityFlags.None:
                    return AtlasColors.White;
                default:
                    return AtlasColors.Transparent;
            }
        }
    }
}
