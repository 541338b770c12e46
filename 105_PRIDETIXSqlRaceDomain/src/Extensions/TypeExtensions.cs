/*
 * Returns the custom attributes of a type that are of type T.
 */
namespace PRIDETIX.SqlRace.Domain.Extensions;

internal static class TypeExtensions
{
    public static IEnumerable<T> GetAllAttributesOfType<T>(this Type type) where T : Attribute
    {
        return Attribute.GetCustomAttributes(type, typeof(T)).OfType<T>();
    }
}
