/*
 * Time, angle, distance and track units are numbered 0 to 15 in order, then status values set far
 * apart.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum ScalingUnit
{
    // Time
    MicroSecond1,
    MicroSecond10,
    MicroSecond100,
    MilliSecond1,
    MilliSecond10,
    MilliSecond100,
    Second1,
    Second10,
    Minute,
    Hour,
    Day,

    // Angle
    Degree,
    Revolution,

    // Distance
    Cycle,

    // Track
    Segment,

    // Special phrase
    OnNew,

    // Special Status
    NonDeterministic = 1000,
    /// <summary>
    /// Numbers 16 to 999 and 1001 to 9999 belong to no member.
    /// </summary>
    Undefined = 10000
}
