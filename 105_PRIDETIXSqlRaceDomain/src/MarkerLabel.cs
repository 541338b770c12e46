namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Key value pairs for displaying info about a Marker.  
    /// Format can be applied to the value using the string.Format method with complex formatting e.g. string.Format(format, value)
    /// </summary>
    public class MarkerLabel
    {
        /// <summary>
        /// The label id, pulled from database on select
        /// </summary>
        public int LabelId { get; internal set; }

        /// <summary>
        /// Set by Marker.AddLabel from the owning marker's Id.
        /// </summary>
        public int MarkerId { get; internal set; }

        /// <summary>
        /// LapMarkerBuilder matches on this name, both for countForFastest and for isFastestLap.
        /// </summary>
        public string Name { get; set; }

        public string Label { get; set; }

        public string Value { get; set; }

        public string Format { get; set; }

        public string Description { get; set; }

        public string Unit { get; set; }
    }
}
