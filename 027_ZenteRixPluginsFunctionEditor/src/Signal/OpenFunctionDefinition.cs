/*
 * Signal type whose payload is a function definition controller, handed to the base signal
 * constructor unchanged.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Signal
{
    internal sealed class OpenFunctionDefinition : SignalBase<IFunctionDefinitionController>
    {
        public OpenFunctionDefinition(IFunctionDefinitionController data)
            : base(data)
        {
        }
    }
}
