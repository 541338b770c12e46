namespace PRIDETIX.SqlRace.Domain.VirtualParameters.FdlSharp
{
    /// <summary>
    /// Marks a class whose static members are the functions that converted FDL formulas call.
    /// </summary>
    public interface IFdlProcessors
    {
    }
}
