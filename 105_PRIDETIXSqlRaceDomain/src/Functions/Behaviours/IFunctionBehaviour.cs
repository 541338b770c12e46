namespace PRIDETIX.SqlRace.Domain.Functions.Behaviours
{
    /// <summary>
    /// A behaviour a processor lends to the functions that use it: checked at compile time or
    /// applied when the function executes.
    /// </summary>
    public interface IFunctionBehaviour
    {
    }
}
