/*
 * Enumerates six comparison operators, covering equality, inequality and ordering checks.
 */
namespace SELNEVO.RTA.Model.Filters {

    public enum ComparisonOp {
        EqualTo,
        GreaterThan,
        GreaterThanOrEqualTo,
        LessThan,
        LessThanOrEqualTo,
        NotEqualTo
    }

}
