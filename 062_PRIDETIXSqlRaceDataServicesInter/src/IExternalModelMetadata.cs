/*
 * Extends model metadata with a containing type name and an untyped Execute call.
 */
namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public interface IExternalModelMetadata : IModelMetadata
{
    string ContainingTypeName { get; }

    object Execute(object[] inputArgs);
}
