/*
 * Declares one lookup that takes a direction flag and text and returns a string.
 */
namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    public interface IFindTokens
    {
        string Find(bool reverse, string text);
    }
}
