/*
 * Public entry point for managing functions. It creates, fetches, validates, builds, saves and
 * removes function definitions, and it adds and removes constant definitions. It raises events
 * when functions are added, modified, removed or renamed.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunctionManager
    {
        event EventHandler<FunctionAddedEventArgs> FunctionAdded;
        event EventHandler<FunctionModifiedEventArgs> FunctionModified;
        event EventHandler<FunctionRemovedEventArgs> FunctionRemoved;
        event EventHandler<FunctionRenamedEventArgs> FunctionRenamed;

        IReadOnlyList<IConstantDefinition> ConstantDefinitions { get; }

        IReadOnlyList<IFunctionDefinition> FunctionDefinitions { get; }

        void AddConstantDefinition(IConstantDefinition constantDefinition);

        FunctionBuildResults Build(IFunctionDefinition functionDef);

        /// <summary>
        /// The second overload also sets the function mode and the calculation mode info at
        /// creation.
        /// </summary>
        IFunctionDefinition CreateFunctionDefinition(Guid functionBuilderId);
        IFunctionDefinition CreateFunctionDefinition(Guid functionBuilderId, FunctionMode functionMode, CalculationModeInfoDefinition calculationModeInfoDefinition);

        /// <summary>
        /// Looks up a definition by its instance Guid, the same value as
        /// IFunctionDefinition.InstanceIdentifier.
        /// </summary>
        IFunctionDefinition GetFunctionDefinition(Guid instanceIdentifier);

        void Remove(IFunctionDefinition functionDef);

        /// <summary>
        /// Constants are removed by name, whereas functions are removed by passing the definition
        /// itself.
        /// </summary>
        void RemoveConstantDefinition(string name);

        void Save(IFunctionDefinition functionDef);

        FunctionValidationResults Validate(IFunctionDefinition functionDef);
    }
}
