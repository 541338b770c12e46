/*
 * Declares the Page automation contract over HTTP with JSON, where every operation takes a page
 * ObjectId. Reads are GET calls with query-string arguments, and changes are POST calls whose
 * arguments travel in a wrapped JSON body. PageServiceFault is the shared declared fault, and
 * InvalidArgumentFault is added for renaming.
 */
using System.ServiceModel;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using CoreWCF.Web;

namespace ZenteRix.Automation.Api
{
    [AutomationService("Page")]
    [ServiceContract]
    public interface IPageService : IAutomationService
    {
        [OperationContract]
        [FaultContract(typeof(PageServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void ActivatePage(ObjectId pageId);

        [OperationContract]
        [FaultContract(typeof(PageServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void AssociateSetToPage(ObjectId pageId, ObjectId setId);

        /// <summary>
        /// A POST whose body style is Wrapped rather than WrappedRequest, so its Page result is
        /// also wrapped, under DuplicatePageResult. The other POST calls in this contract return
        /// nothing.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(PageServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Page DuplicatePage(ObjectId pageId);

        /// <summary>
        /// Declares no FaultContract, unlike the other page operations, and names its element type
        /// with the Models prefix.
        /// </summary>
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Models.Display[] GetDisplaysOfPage(ObjectId pageId);

        [OperationContract]
        [FaultContract(typeof(PageServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Page GetPage(ObjectId pageId);

        [OperationContract]
        [FaultContract(typeof(PageServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemovePage(ObjectId pageId);

        [OperationContract]
        [FaultContract(typeof(PageServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RenamePage(ObjectId pageId, string title);

        [OperationContract]
        [FaultContract(typeof(PageServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetPageLockedToCurrentAssociation(ObjectId pageId, bool isLockedToCurrentAssociation);

        /// <summary>
        /// color is sent as a member of the wrapped JSON body next to pageId, so its JSON shape
        /// follows the Color type's data contract.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(PageServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetPageTabColor(ObjectId pageId, Color color);
    }
}
