using System;
using System.Collections.Generic;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Client.Platform.Data.Functions
{
    /// <summary>
    /// A user function as the program edits it: its name, calculation options, input parameters, output parameter
    /// definitions and implementation.
    /// </summary>
    public sealed class FunctionDefinition : IFunctionDefinition
    {
        /// <summary>
        /// Kept in the order added. Duplicates are not removed.
        /// </summary>
        private readonly List<string> inputParameterIdentifiers = new List<string>();
        private readonly List<IFunctionOutputParameterDefinition> outputParameterDefinitions = new List<IFunctionOutputParameterDefinition>();

        /// <summary>
        /// A new definition gets a fresh identifier, which also names its saved file.
        /// </summary>
        public FunctionDefinition(IFunctionImplementationDefinition implementationDefinition)
            : this(Guid.NewGuid(), implementationDefinition)
        {
        }

        /// <summary>
        /// A definition read back from where it was saved, under its identifier.
        /// </summary>
        public FunctionDefinition(Guid instanceIdentifier, IFunctionImplementationDefinition implementationDefinition)
        {
            InstanceIdentifier = instanceIdentifier;
            ImplementationDefinition = implementationDefinition;
        }

        public Guid InstanceIdentifier { get; }

        public string Name { get; set; }

        /// <summary>
        /// Get-only and changed in place. The store sets its mode and frequency when reading.
        /// </summary>
        public CalculationModeInfoDefinition CalculationModeInfoDefinition { get; } = new CalculationModeInfoDefinition();

        public FunctionMode FunctionMode { get; set; }

        public bool CalculateOverWholeSession { get; set; }

        public bool InterpolateBetweenSamples { get; set; }

        public bool JoinGapsAroundNull { get; set; }

        public bool StoreInSession { get; set; }

        public IFunctionImplementationDefinition ImplementationDefinition { get; }

        /// <summary>
        /// Exposes the list itself. Only AddInputParameterIdentifiers changes it.
        /// </summary>
        public IEnumerable<string> InputParameterIdentifiers => inputParameterIdentifiers;

        public IReadOnlyList<IFunctionOutputParameterDefinition> OutputParameterDefinitions => outputParameterDefinitions;

        public void AddInputParameterIdentifiers(IEnumerable<string> parameterIdentifiers)
        {
            // Appends, so calling twice keeps both sets.
            inputParameterIdentifiers.AddRange(parameterIdentifiers);
        }

        /// <summary>
        /// Takes the concrete type, whose fields the store writes. Only this type is saved.
        /// </summary>
        public void AddOutputParameterDefinition(FunctionOutputParameterDefinition outputParameterDefinition)
        {
            outputParameterDefinitions.Add(outputParameterDefinition);
        }
    }
}
