/*
 * Names three ways of combining conditions: And, Or and Nor.
 */
namespace SELNEVO.RTA.Model.Filters {

    public enum LogicalOp {
        And,
        Or,
        Nor
    }

}
