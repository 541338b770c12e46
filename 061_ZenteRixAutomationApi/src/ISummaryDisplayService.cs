namespace ZenteRix.Automation.Api
{
    using System.ServiceModel;

    using CoreWCF.Web;

    using ZenteRix.Automation.Api.Faults;
    using ZenteRix.Automation.Api.Models;

    /// <summary>
    /// Interface of ISummaryDisplayService.
    /// </summary>
    [AutomationService("SummaryDisplay")]
    [ServiceContract]
    public interface ISummaryDisplayService : IAutomationService
    {
        /// <summary>
        /// Gets the path of the file where the snapshot will be written.
        /// </summary>
        /// <param name="displayId">The ObjectId identifying the summary display.</param>
        /// <returns>The file path.</returns>
        [OperationContract]
        [FaultContract(typeof(SummaryDisplayServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        string GetSnapShotFilePath(ObjectId displayId);
        
        /// <summary>
        /// Sets the path of the file where the snapshot will be written.
        /// </summary>
        /// <param name="displayId">The ObjectId identifying the summary display.</param>
        /// <param name="filePath">The file path.</param>
        [OperationContract]
        [FaultContract(typeof(SummaryDisplayServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetSnapShotFilePath(ObjectId displayId, string filePath);
        
        /// <summary>
        /// Takes a snapshot of the summary display and writes it to the file path specified.
        /// </summary>
        /// <param name="displayId">The ObjectId identifying the summary display.</param>
        [OperationContract]
        [FaultContract(typeof(SummaryDisplayServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SnapShot(ObjectId displayId);
    }
}
