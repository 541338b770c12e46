/*
 * Repository of function definitions that is initialized with a factory which creates a definition
 * from a Guid. It reads or adds definitions from file paths, and it saves, updates and deletes
 * them.
 */
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IFunctionsRepository
    {
        IReadOnlyList<IFunctionDefinition> FunctionDefinitions { get; }
        bool Initialized { get; }
        /// <summary>
        /// AddFunctionFromFile and ReadFunctionDefinitionFromFile take the same factory, but with
        /// the arguments in opposite order.
        /// </summary>
        IFunctionDefinition AddFunctionFromFile(Func<Guid, IFunctionDefinition> createFunctionDef, string filePath);
        /// <summary>
        /// Decides from a definition and its validation results whether that definition may be
        /// persisted.
        /// </summary>
        bool CanPersist(IFunctionDefinition functionDef, FunctionValidationResults validationResults);
        void Delete(IFunctionDefinition functionDef);
        void Initialize(Func<Guid, IFunctionDefinition> createFunctionDef);
        IFunctionDefinition ReadFunctionDefinitionFromFile(string filePath, Func<Guid, IFunctionDefinition> createFunctionDef);
        void Save(IFunctionDefinition functionDef);
        void Update(IFunctionDefinition functionDef);
    }
}
