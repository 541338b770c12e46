/*
 * Signal type whose payload is a function output parameter definition, passed to the base signal
 * constructor unchanged.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Plugins.FunctionEditor.Signal
{
    internal sealed class OpenOutputParameterDefinitionProperties : SignalBase<IFunctionOutputParameterDefinition>
    {
        public OpenOutputParameterDefinitionProperties(IFunctionOutputParameterDefinition data)
            : base(data)
        {
        }
    }
}
