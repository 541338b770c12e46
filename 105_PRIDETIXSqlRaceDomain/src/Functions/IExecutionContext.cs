/*
 * Context handed to a running function. It carries the calculation mode, the function mode, named
 * constants, input and output buffers, gap-joining and interpolation flags, the session, and a
 * free-form State object.
 */
using System;
using System.Collections.Generic;
using PRIDETIX.SqlRace.Functions.Interfaces.Enums;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IExecutionContext
    {
        ICalculationModeInfo CalculationModeInfo { get; set; }
        
        FunctionMode FunctionMode { get; set; }

        /// <summary>
        /// Generated code reads constants through executionContext.Constants["name"], as built from
        /// CSharpCodeGenerationConstants.ConstantAccessorFormat.
        /// </summary>
        IReadOnlyDictionary<string, ConstantObject> Constants { get; }
        
        IFunctionInput FunctionInput { get; set; }
        IFunctionOutput FunctionOutput { get; set; }

        bool JoinGapsAroundNull { get; set; }
        bool InterpolateBetweenSamples { get; set; }
        
        ISession Session { get; }
        
        /// <summary>
        /// Untyped slot, so callers must cast it back to whatever type they stored.
        /// </summary>
        object State { get; set; }

        /// <summary>
        /// Generated code calls this through the executionContext.ExecuteFunction( fragment,
        /// passing a name and a timestamp.
        /// </summary>
        double ExecuteFunction(string functionName, long timestamp);

        /// <summary>
        /// Retrieves a processor by its unique id and slot index, with the type T chosen by the
        /// caller.
        /// </summary>
        T GetProcessor<T>(Guid processorUniqueId, int processorSlot);
    }
}
