/*
 * Contract for types that produce their own byte array form.
 */
namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface ICanSerialize
    {
        byte[] GetBytes();
    }
}
