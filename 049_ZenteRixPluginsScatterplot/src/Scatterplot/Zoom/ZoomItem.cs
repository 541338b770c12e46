/*
 * Holds one zoom region as X and Y minimum and maximum bounds. Value equality over all four bounds
 * lets callers compare regions and skip no-op zoom changes.
 */
using ZenteRix.Plugins.Scatterplot.Interfaces;
using System;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Zoom
{
    [Serializable]
    public sealed class ZoomItem : IZoomItem
    {
        public ZoomItem(
            double xAxisMinimum,
            double xAxisMaximum,
            double yAxisMinimum,
            double yAxisMaximum)
        {
            XAxisMinimum = xAxisMinimum;
            XAxisMaximum = xAxisMaximum;
            YAxisMinimum = yAxisMinimum;
            YAxisMaximum = yAxisMaximum;
        }

        #region IZoomItem
        /// <summary>
        /// Settable after construction, so changing a bound also changes the Equals and GetHashCode
        /// results.
        /// </summary>
        public double XAxisMaximum { get; set; }

        public double XAxisMinimum { get; set; }

        public double YAxisMaximum { get; set; }

        public double YAxisMinimum { get; set; }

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
            // Any object that is not a ZoomItem, including another IZoomItem type, compares
            // unequal.
            return (obj is ZoomItem) && Equals((ZoomItem)obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the 397 multiply-and-xor chain wrap on overflow instead of throwing.
            unchecked
            {
                var hashCode = XAxisMinimum.GetHashCode();
                hashCode = (hashCode * 397) ^ XAxisMaximum.GetHashCode();
                hashCode = (hashCode * 397) ^ YAxisMinimum.GetHashCode();
                hashCode = (hashCode * 397) ^ YAxisMaximum.GetHashCode();
                return hashCode;
            }
        }
        #endregion // IZoomItem

        private bool Equals(ZoomItem other)
        {
            // Exact comparison through double.Equals: 0.1 and 0.1000001 differ, while NaN equals
            // NaN.
            return XAxisMinimum.Equals(other.XAxisMinimum) && XAxisMaximum.Equals(other.XAxisMaximum) &&
                   YAxisMinimum.Equals(other.YAxisMinimum) && YAxisMaximum.Equals(other.YAxisMaximum);
        }
    }
}
