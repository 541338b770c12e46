using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions.Behaviours;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// What a builder produced: the executable function with the inputs, constants and processor
    /// slots it needs.
    /// </summary>
    public sealed class FunctionBuilderOutput : IFunctionBuilderOutput
    {
        public FunctionBuilderOutput(IFunction functionImplementation, IReadOnlyList<string> inputParameterIdentifiers,
            IReadOnlyList<string> constantIdentifiers, int processorSlotCount, int otherFunctionCallsCount = 0,
            IReadOnlyList<IFunctionBehaviour> functionBehaviours = null)
        {
            FunctionImplementation = functionImplementation;
            InputParameterIdentifiers = inputParameterIdentifiers;
            ConstantIdentifiers = constantIdentifiers;
            ProcessorSlotCount = processorSlotCount;
            OtherFunctionCallsCount = otherFunctionCallsCount;
            FunctionBehaviours = functionBehaviours ?? new List<IFunctionBehaviour>();
        }

        public IReadOnlyList<string> ConstantIdentifiers { get; }

        public IReadOnlyList<IFunctionBehaviour> FunctionBehaviours { get; }

        public IFunction FunctionImplementation { get; }

        public IReadOnlyList<string> InputParameterIdentifiers { get; }

        public int OtherFunctionCallsCount { get; }

        public int ProcessorSlotCount { get; }
    }
}
