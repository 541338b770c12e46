/*
 * Describes how a processor is called from function code. It holds the identifier, the type, the
 * static entry point, argument counts and attached behaviours. Flags cover whether the first
 * argument is the execution context, whether a timestamp is needed, whether processor storage is
 * needed, and whether a variable argument may replace a parameter identifier.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions.Behaviours;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IProcessorRegistration
    {
        int ArgumentCount { get; }
        bool CanVariableArgumentReplaceParameterIdentifier { get; }
        bool FirstArgumentIsExecutionContext { get; }
        /// <summary>
        /// This is a mutable IList, unlike the read-only lists used elsewhere.
        /// </summary>
        IList<IFunctionBehaviour> FunctionBehaviours { get; }
        string Identifier { get; }
        int ParameterReferenceArgumentCount { get; }
        Type ProcessorType { get; }
        bool RequiresProcessorStorage { get; }
        bool RequiresTimestamp { get; }
        string StaticEntryPoint { get; }
    }
}
