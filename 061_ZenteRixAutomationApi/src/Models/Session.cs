/*
 * Adds no members of its own. All session data comes from SessionBase, and this sealed class
 * supplies the COM registration with ISession as its default interface.
 */
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using ZenteRix.Automation.Api.Models.Interfaces;

namespace ZenteRix.Automation.Api.Models
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ISession))]
    [DataContract]
    [Guid("12BD4872-C0D7-4FDE-9ABF-5FD60AD28DD1")]
    [ProgId("ATLAS10.Models.Session")]
    public sealed class Session : SessionBase, ISession
    {
    }
}
