/*
 * Compare-mode setup contract: Provide may change the given mode by reference and outputs a
 * session key and lap id.
 */
using ZenteRix.Api.Data.Sessions;
using SELNEVO.Core;

namespace ZenteRix.Plugins.F1Timeline.Interfaces
{
    internal interface ICompositeSessionCompareModeSetupProvider
    {
        bool Provide(ICompositeSessionController compositeSession, ref SessionCompareMode compareMode, out SessionKey sessionKey, out int lapId);
    }
}
