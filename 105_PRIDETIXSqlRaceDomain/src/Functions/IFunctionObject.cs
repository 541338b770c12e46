using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions.Behaviours;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// A built function ready to run.
    /// </summary>
    internal interface IFunctionObject
    {
        ICalculationModeInfo CalculationModeInfo { get; }

        // The Constant Identifiers referenced by the function.
        IReadOnlyList<string> ConstantIdentifiers { get; }

        // References the instance identifier of the FunctionDefinition responsible for this function object.  There may
        // be more than one FunctionObject associated with a FunctionDefinition, as functions are deployed to individual
        // servers.
        Guid DefinitionInstanceIdentifier { get; }
        /// <summary>
        /// Settings used to pick the execution strategy.
        /// </summary>
        IFunctionExecutionStrategyDefinition ExecutionStrategyDefinition { get; }
        
        // Can be the full FDL function source, or a decompiled version if the function code was in C#.
        string FdlFunctionCode { get; }
        /// <summary>
        /// Identifies the built content, so the same code gives the same fingerprint.
        /// </summary>
        string Fingerprint { get; }
        IReadOnlyList<IFunctionExecutionBehaviour> FunctionExecutionBehaviours { get; }
        
        IFunction Implementation { get; }

        // The Parameter Identifiers referenced by the function.
        IReadOnlyList<string> InputParameterIdentifiers { get; }
        Guid InstanceIdentifier { get; }

        bool InterpolateBetweenSamples { get; set; }

        bool IsFdlFunction { get; }

        bool JoinGapsAroundNull { get; }
        FunctionMode Mode { get; }

        string Name { get; }
        IReadOnlyList<IFunctionOutputParameter> OutputParameters { get; }
        
        int ProcessorSlotsCount { get; }
        
        /// <summary>
        /// Goes up each time the outputs must be worked out again.
        /// </summary>
        int RecalculationVersion { get; }
        
        string RelativePath { get; set; }

        bool StoreInSession { get; }
        
        /// <summary>
        /// Call when stored results are out of date so they are recalculated.
        /// </summary>
        void IncrementRecalculationVersion();
    }
}
