using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Data.Functions
{
    /// <summary>
    /// A user function: its name, how it calculates, its input parameters, its output parameters and its implementation.
    /// </summary>
    public interface IFunctionDefinition
    {
        /// <summary>
        /// Identifies the definition while it is edited and after it is saved.
        /// </summary>
        Guid InstanceIdentifier { get; }

        string Name { get; set; }

        CalculationModeInfoDefinition CalculationModeInfoDefinition { get; }

        FunctionMode FunctionMode { get; set; }

        bool CalculateOverWholeSession { get; set; }

        bool InterpolateBetweenSamples { get; set; }

        bool JoinGapsAroundNull { get; set; }

        bool StoreInSession { get; set; }

        /// <summary>
        /// The implementation, of the kind the definition was created for.
        /// </summary>
        IFunctionImplementationDefinition ImplementationDefinition { get; }

        IEnumerable<string> InputParameterIdentifiers { get; }

        void AddInputParameterIdentifiers(IEnumerable<string> parameterIdentifiers);

        void AddOutputParameterDefinition(FunctionOutputParameterDefinition outputParameterDefinition);

        IReadOnlyList<IFunctionOutputParameterDefinition> OutputParameterDefinitions { get; }
    }
}
