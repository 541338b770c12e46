using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// The program's functions (calculated parameters).
    /// </summary>
    public interface IFunctionService
    {
        /// <summary>
        /// Sets the format string of the function's output parameter in its definition.
        /// </summary>
        void UpdateFunctionDefinitionFormatString(string functionName, string formatString);

        IEnumerable<IConstantDefinition> ConstantDefinitions { get; }

        /// <summary>
        /// The saved function definitions.
        /// </summary>
        IEnumerable<IFunctionDefinition> FunctionDefinitions { get; }

        /// <summary>
        /// The saved definition with that identifier; null when there is none.
        /// </summary>
        IFunctionDefinition GetFunctionDefinition(Guid instanceIdentifier);

        /// <summary>
        /// Keeps the definition: raises FunctionAdded for a new one, else FunctionModified (and FunctionRenamed when its
        /// name changed), then FunctionSaved.
        /// </summary>
        void Save(IFunctionDefinition functionDefinition);

        /// <summary>
        /// Keeps the constant; one of the same name is replaced.
        /// </summary>
        void AddConstantDefinition(IConstantDefinition constantDefinition);

        void RemoveConstantDefinition(string name);

        /// <summary>
        /// The build's errors as text, one a line.
        /// </summary>
        string FormatBuildResults(IFunctionBuildResults buildResults);

        event EventHandler<FunctionEventArgs> FunctionAdded;

        event EventHandler<FunctionEventArgs> FunctionModified;

        event EventHandler<FunctionEventArgs> FunctionRemoved;

        event EventHandler<FunctionEventArgs> FunctionRenamed;

        event EventHandler<FunctionSavedEventArgs> FunctionSaved;

        /// <summary>
        /// A new, empty function definition whose implementation is of the type given (see <see cref="IFunctionConstants"/>).
        /// </summary>
        IFunctionDefinition CreateFunctionDefinition(Guid implementationTypeId);

        /// <summary>
        /// Checks the definition and tries to build it, without adding it.
        /// </summary>
        IFunctionValidationResult Validate(IFunctionDefinition functionDefinition);

        /// <summary>
        /// Builds the function and adds it to the sessions' functions.
        /// </summary>
        IFunctionBuildResults BuildFunction(IFunctionDefinition functionDefinition);

        /// <summary>
        /// Removes the function built from the definition, and the saved definition (raising FunctionRemoved).
        /// </summary>
        void RemoveFunction(IFunctionDefinition functionDefinition);

        event EventHandler<ConstantEventArgs> ConstantAdded;

        event EventHandler<ConstantEventArgs> ConstantRemoved;

        event EventHandler<ConstantEventArgs> ConstantReplaced;

        IEnumerable<IProcessorReference> GetProcessorReferences();

        void UpdateFunctionDefinitionDisplayMaximum(string functionName, double displayMaximum);

        void UpdateFunctionDefinitionDisplayMinimum(string functionName, double displayMinimum);

        void UpdateFunctionDefinitionWarningMaximum(string functionName, double warningMaximum);

        void UpdateFunctionDefinitionWarningMinimum(string functionName, double warningMinimum);
    }
}
