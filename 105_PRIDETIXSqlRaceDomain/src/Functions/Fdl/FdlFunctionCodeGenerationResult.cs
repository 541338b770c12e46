using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions.Behaviours;

namespace PRIDETIX.SqlRace.Domain.Functions.Fdl
{
    /// <summary>
    /// The C# generated from an FDL function with what it refers to: input parameters, local
    /// variables and arrays, constants, processor slots and calls to other functions.
    /// </summary>
    internal sealed record FdlFunctionCodeGenerationResult(
        string GeneratedCSharpCode,
        IReadOnlyList<string> InputParameterIds,
        IReadOnlyList<string> LocalVariableIds,
        IReadOnlyList<string> LocalArrayVariableIds,
        IReadOnlyList<string> ConstantIds,
        int NumProcessorSlots,
        int NumOtherFunctionCalls,
        bool IsReturningExplicitNull,
        IReadOnlyList<IFunctionBehaviour> FunctionBehaviours);
}
