/*
 * Turns a T into a TInternal, which must derive from T.
 */
namespace PRIDETIX.SqlRace.Domain
{
    internal interface IInternalProxyFactory<in T, out TInternal> where TInternal : T
    {
        TInternal Create(T obj);
    }
}
