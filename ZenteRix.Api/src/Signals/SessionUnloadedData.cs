using SELNEVO.Core;

namespace ZenteRix.Api.Signals
{
    public sealed class SessionUnloadedData
    {
        public SessionUnloadedData(CompositeSessionKey compositeSessionKey)
        {
            CompositeSessionKey = compositeSessionKey;
        }

        public CompositeSessionKey CompositeSessionKey { get; }
    }
}
