/*
 * Row kind that ParameterDataTable writes as the last value of each row.
 */
namespace PRIDETIX.SqlRace.Domain.Enumerators
{
    
    internal enum ParameterType : int 
    {
        Parameter,
        VirtualParameter,
    }
}
