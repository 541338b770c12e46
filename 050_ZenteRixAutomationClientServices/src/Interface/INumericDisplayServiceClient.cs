/*
 * Declares a COM-visible contract that returns the numeric-display parameters of the display with
 * the given ObjectId.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("C8B75408-2885-4213-AA0A-10EF88A944B7")]
    public interface INumericDisplayServiceClient
    {
        NumericDisplayParameter[] GetNumericDisplayParameters(ObjectId displayId);
    }
}
