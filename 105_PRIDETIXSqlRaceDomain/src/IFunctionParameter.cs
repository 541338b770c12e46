namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// A parameter whose samples a function computes.
    /// </summary>
    public interface IFunctionParameter : IParameter
    {
    }
}
