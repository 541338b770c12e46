using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// Associates the active page group with the set of the given number (none when null).
    /// </summary>
    public sealed class SetActiveSetAssociation : SignalBase<int?>
    {
        public SetActiveSetAssociation(int? setNumber)
            : base(setNumber)
        {
        }
    }
}
