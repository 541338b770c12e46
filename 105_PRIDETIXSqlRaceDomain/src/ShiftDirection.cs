namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Direction of a shift.
    /// </summary>
    internal enum ShiftDirection
    {
        /// <summary>
        /// The lhs
        /// </summary>
        Left = 0,

        /// <summary>
        /// The rhs
        /// </summary>
        Right = 1
    }
}
