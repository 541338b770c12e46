namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// PDA type
    /// </summary>
    public enum PdaType : int
    {
        /// <summary>
        /// Unknown tree node
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Virtual parameter tree node
        /// </summary>
        Virtual = 1,
        /// <summary>
        /// Raw parameter tree node
        /// </summary>
        Parameter = 2
    }
}
