namespace SELNEVO.RTA.Model.Filters
{
    /// <summary>
    /// Operators of an <see cref="Aggregate"/> condition: $in and $nin.
    /// </summary>
    public enum AggregateOp
    {
        In,
        NotIn
    }
}
