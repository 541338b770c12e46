/*
 * Pairs the zoom region before a zoom with the region after it, as stored by ZoomHistoryManager,
 * with value equality over both.
 */
using System;
using System.Linq;
using ZenteRix.Plugins.Scatterplot.Interfaces;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    public class ZoomPair
    {
        public ZoomPair(IZoomItem from, IZoomItem to)
        {
            From = from;
            To = to;
        }

        public IZoomItem From { get; private set; }
        public IZoomItem To { get; private set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires an exact type match, so a derived pair never equals a base pair.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ZoomPair)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // From and To must be non-null here and in Equals, because their methods are
                // called.
                return ((To.GetHashCode() * 397) ^ From.GetHashCode());
            }
        }

        protected bool Equals(ZoomPair other)
        {
            return To.Equals(other.To) && From.Equals(other.From);
        }
    }
}
