using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// A property of a parameter was changed (for every display that shows the parameter).
    /// </summary>
    public sealed class ParameterPropertyChanged : SignalBase<ParameterPropertyDetails>
    {
        public ParameterPropertyChanged(ParameterPropertyDetails details)
            : base(details)
        {
        }
    }
}
