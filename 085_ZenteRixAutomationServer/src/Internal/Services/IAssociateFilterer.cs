/*
 * Declares a filter that turns extended associate details and a numeric filter value into session
 * keys.
 */
using ZenteRix.Api.Data.Sessions;
using SELNEVO.Core;
using System.Collections.Generic;

namespace ZenteRix.Automation.Server.Internal.Services
{
    interface IAssociateFilterer
    {
        IEnumerable<SessionKey> Filter(IEnumerable<IExtendedAssociateDetail> extendedAssociates, long filter);
    }
}
