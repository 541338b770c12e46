namespace ZenteRixSessionApi
{
    /// <summary>
    /// The possible lap types 
    /// </summary>
    public enum LapType : int
    {
        /// <summary>
        /// Pit straight lap type
        /// </summary>
        PitStraight = 0,

        /// <summary>
        /// Pit lane lap type 
        /// </summary>
        PitLane = 1,

        /// <summary>
        /// Default lap 
        /// </summary>
        Default = 2,

        /// <summary>
        /// Out lap (when the car is on out lap, such as entering from a pit or leaving the start grid)
        /// </summary>
        OutLap = 3,

        /// <summary>
        /// In lap (when the car is on in lap, i.e., entering a pit or arriving at the finish)
        /// </summary>
        InLap = 4
    }
}
