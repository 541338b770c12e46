namespace PRIDETIX.SqlRace.Domain.Infrastructure.Enumerators
{
    /// <summary>
    /// The byte values are fixed, so they stay stable if the direction is stored or sent.
    /// </summary>
    public enum StepDirection : byte
    {
        /// <summary>
        /// Forwards in time
        /// </summary>
        Forward = 0,

        /// <summary>
        /// Backwards in time
        /// </summary>
        Reverse = 1,

        // Names that the row and synchro data segments and the Matlab wrappers (029) use, with the same values.
        Forwards = Forward,
        Ascending = Forward,
        Backward = Reverse,
        Backwards = Reverse,
    }
}
