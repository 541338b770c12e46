using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Api.Core
{
    /// <summary>
    /// <see cref="ISystemColorProvider"/> over <see cref="AtlasColors.AtlasSystemColoursOrdered"/>.
    /// </summary>
    public sealed class SystemColorProvider : ISystemColorProvider
    {
        private readonly object sync = new object();
        private readonly HashSet<AtlasColor> taken = new HashSet<AtlasColor>();

        /// <summary>
        /// Only colours in the ordered system list can be taken. Returns false for any other colour
        /// or one already taken.
        /// </summary>
        public bool TryTakeColor(AtlasColor color)
        {
            lock (sync)
            {
                return AtlasColors.AtlasSystemColoursOrdered.Contains(color) && taken.Add(color);
            }
        }

        /// <summary>
        /// Hands out the first free colour in list order. When all are taken, the first colour is
        /// handed out again, so one Release frees it for every holder. The list must not be empty.
        /// </summary>
        public AtlasColor TakeNextColor()
        {
            lock (sync)
            {
                var free = AtlasColors.AtlasSystemColoursOrdered.Where(c => !taken.Contains(c)).ToList();
                var color = free.Count > 0 ? free[0] : AtlasColors.AtlasSystemColoursOrdered[0];
                taken.Add(color);
                return color;
            }
        }

        /// <summary>
        /// Releasing a colour that is not taken does nothing.
        /// </summary>
        public void ReleaseColor(AtlasColor color)
        {
            lock (sync)
            {
                taken.Remove(color);
            }
        }
    }
}
