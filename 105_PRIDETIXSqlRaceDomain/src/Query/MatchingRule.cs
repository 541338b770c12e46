/*
 * Lists thirteen matching rules, covering containment, emptiness, equality and ordering
 * comparisons, regular expressions and between ranges.
 */
namespace PRIDETIX.SqlRace.Domain.Query
{
    public enum MatchingRule
    {
        Contains,
        DoesNotContain,
        IsEmpty,
        IsNotEmpty,
        EqualTo,
        NotEqualTo,
        LessThan,
        GreaterThan,
        LessThanOrEquals,
        GreaterThanOrEquals,
        RegularExpression,
        Between,
        NotBetween
    }
}
