using System;
using PRIDETIX.SqlRace.Domain.Infrastructure.DistinctionTracking;

namespace PRIDETIX.SqlRace.Domain.Functions.Persistence;

/// <summary>
/// Provides support for serializing and deserializing functions.
/// </summary>
internal interface IFunctionSerializer
{
    /// <summary>
    /// Search pattern that can be used to find function files.
    /// </summary>
    string FunctionFileSearchPattern { get; }

    /// <summary>
    /// Deserializes a file to a function definition.
    /// </summary>
    /// <param name="functionFile">The <see cref="TextFile"/> containing the content to be deserialized.</param>
    /// <param name="instanceFactory">If required, a factory that can be used to create a new <see cref="IFunctionDefinition"/>.</param>
    IFunctionDefinition FromSerializedContent(TextFile functionFile, Func<Guid, IFunctionDefinition> instanceFactory);

    /// <summary>
    /// Serializes a function definition to its file content representation.
    /// </summary>
    /// <param name="functionDef">The function to be serialized.</param>
    /// <returns>The formed <see cref="TextFile"/> containing the serialized content for the given
    /// function.</returns>
    TextFile ToSerializedContent(IFunctionDefinition functionDef);
}
