/*
 * Names three text-matching modes: prefix, suffix and substring matching.
 */
namespace SELNEVO.RTA.Model.Filters {

    public enum TextMatchOp {
        StartsWith,
        EndsWith,
        Contains
    }

}
