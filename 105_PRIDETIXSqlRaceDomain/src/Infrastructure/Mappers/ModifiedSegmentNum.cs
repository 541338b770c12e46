/*
 * Lists which segment was modified; values start at 1, so the default value 0 matches no member.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Mappers
{
    internal enum ModifiedSegmentNum
    {
        LowerSegment = 1,
        UpperSegment = 2,
        UnknownSegment = 3,
    }
}
