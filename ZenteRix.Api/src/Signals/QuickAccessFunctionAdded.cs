using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Api.Signals
{
    /// <summary>
    /// A function made in the quick access bar was built and added.
    /// </summary>
    public sealed class QuickAccessFunctionAdded : SignalBase<IFunctionDefinition>
    {
        public QuickAccessFunctionAdded(IFunctionDefinition functionDefinition)
            : base(functionDefinition)
        {
        }
    }
}
