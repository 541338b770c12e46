namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// Statistics of a parameter's data over a range.
    /// </summary>
    public interface IParameterStatistics
    {
        double Minimum { get; }

        double Maximum { get; }
    }
}
