/*
 * Result of a build: the function implementation together with the constants, input parameters and
 * behaviours it references, plus counts of calls to other functions and of processor slots.
 */
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions.Behaviours;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IFunctionBuilderOutput
    {
        IReadOnlyList<string> ConstantIdentifiers { get; }
        IReadOnlyList<IFunctionBehaviour> FunctionBehaviours { get; }
        IFunction FunctionImplementation { get; } 
        IReadOnlyList<string> InputParameterIdentifiers { get; }
        int OtherFunctionCallsCount { get; }
        /// <summary>
        /// This count of slots relates to the slot index taken by IExecutionContext.GetProcessor.
        /// </summary>
        int ProcessorSlotCount { get; }
    }
}
