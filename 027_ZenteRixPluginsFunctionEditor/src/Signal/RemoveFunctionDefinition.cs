/*
 * Signal type whose payload is a function definition controller, passed unchanged to the base
 * signal constructor.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Signal
{
    internal sealed class RemoveFunctionDefinition : SignalBase<IFunctionDefinitionController>
    {
        public RemoveFunctionDefinition(IFunctionDefinitionController data)
            : base(data)
        {
        }
    }
}
