/*
 * Editable description of a function. It holds the name, paths, mode and calculation settings, the
 * implementation definition, the input parameter identifiers, and the output parameter and
 * processor instance definitions. It also carries flags for hiding, persisting and storing in the
 * session. It is distinguishable through IDistinguishable and identified by an instance Guid.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Infrastructure.DistinctionTracking;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunctionDefinition : IDistinguishable
    {
        bool CalculateOverWholeSession { get; set; }
        CalculationModeInfoDefinition CalculationModeInfoDefinition { get; }
        IFunctionExecutionStrategyDefinition ExecutionStrategyDefinition { get; set; }
        string FullFilePath { get; set; }
        string FunctionFolder { get; set; }

        FunctionMode FunctionMode { get; set; }
        
        IFunctionImplementationDefinition ImplementationDefinition { get; }
        /// <summary>
        /// The lists are exposed through getters only, so callers change their contents in place
        /// rather than replacing the lists.
        /// </summary>
        List<string> InputParameterIdentifiers { get; }
        /// <summary>
        /// Getter only; SetInstanceIdentifier is the interface's way to assign this value.
        /// </summary>
        Guid InstanceIdentifier { get; }

        bool InterpolateBetweenSamples { get; set; }

        bool JoinGapsAroundNull { get; set; }
        
        string Name { get; set; }
        List<FunctionOutputParameterDefinition> OutputParameterDefinitions { get; }
        List<IProcessorInstanceDefinition> ProcessorInstanceDefinitions { get; }
        string RelativePath { get; set; }

        bool ShouldHide { get; set; }
        bool ShouldPersist { get; set; }

        bool StoreInSession { get; set; }
        
        void SetInstanceIdentifier(Guid instanceIdentifier);        
    }
}
