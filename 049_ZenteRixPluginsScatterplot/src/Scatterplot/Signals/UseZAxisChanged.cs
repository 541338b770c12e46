/*
 * Signals a change to the UseZAxis flag through SignalBase, pairing the new flag with an
 * IScopeIdentity in an immutable details object.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot.Signals
{
    public sealed class UseZAxisChanged : SignalBase<UseZAxisChangedDetails>
    {
        public UseZAxisChanged(UseZAxisChangedDetails data) : base(data)
        {
        }
    }

    public sealed class UseZAxisChangedDetails
    {
        /// <summary>
        /// Neither argument is checked, so a null scope identity is stored as given.
        /// </summary>
        public UseZAxisChangedDetails(IScopeIdentity scopeIdentity, bool useZAxis)
        {
            ScopeIdentity = scopeIdentity;
            UseZAxis = useZAxis;
        }

        public IScopeIdentity ScopeIdentity { get; }
        public bool UseZAxis { get; }
    }
}
