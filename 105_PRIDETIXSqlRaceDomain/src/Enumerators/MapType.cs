/*
 * Internal map kinds: Linear is 0 and BiLinear is 1.
 */
namespace PRIDETIX.SqlRace.Domain.Enumerators
{
   
    internal enum MapType : int 
    {
        Linear,
        BiLinear,
    }
}
