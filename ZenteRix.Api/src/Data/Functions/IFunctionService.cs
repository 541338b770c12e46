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
