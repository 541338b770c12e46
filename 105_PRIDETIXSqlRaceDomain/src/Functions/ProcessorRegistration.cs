using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain.Functions.Behaviours;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// How FDL code calls a processor: its name, the type and static entry point that implement
    /// it, its arguments and what it needs from the execution.
    /// </summary>
    public sealed class ProcessorRegistration : IProcessorRegistration
    {
        public int ArgumentCount { get; set; }

        public bool CanVariableArgumentReplaceParameterIdentifier { get; set; }

        public bool FirstArgumentIsExecutionContext { get; set; }

        public IList<IFunctionBehaviour> FunctionBehaviours { get; set; } = new List<IFunctionBehaviour>();

        public string Identifier { get; set; }

        public int ParameterReferenceArgumentCount { get; set; }

        public Type ProcessorType { get; set; }

        public bool RequiresProcessorStorage { get; set; }

        public bool RequiresTimestamp { get; set; }

        public string StaticEntryPoint { get; set; }
    }
}
