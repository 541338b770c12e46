namespace ZenteRix.Automation.Api
{
    using System.ServiceModel;

    using CoreWCF.Web;

    using ZenteRix.Automation.Api.Enums;
    using ZenteRix.Automation.Api.Faults;
    using ZenteRix.Automation.Api.Models;

    /// <summary>
    /// Interface of ISetService
    /// </summary>
    [AutomationService("Set")]
    [ServiceContract]
    public interface ISetService : IAutomationService
    {
        /// <summary>
        /// Gets the composite sessions.
        /// </summary>
        /// <param name="setId">The ObjectId identifying the set.</param>
        /// <returns>The CompositeSession[].</returns>
        [OperationContract]
        [FaultContract(typeof(SetServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        CompositeSession[] GetCompositeSessions(ObjectId setId);
        
        /// <summary>
        /// Gets the primary session.
        /// </summary>
        /// <param name="setId">The ObjectId identifying the set.</param>
        /// <returns>The primary session in the set.</returns>
        [OperationContract]
        [FaultContract(typeof(SetServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        CompositeSession GetPrimarySession(ObjectId setId);
        
        /// <summary>
        /// Gets the specified set.
        /// </summary>
        /// <param name="setId">The ObjectId identifying the set.</param>
        /// <returns>The Set.</returns>
        [OperationContract]
        [FaultContract(typeof(SetServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        Set GetSet(ObjectId setId);
        
        /// <summary>
        /// Removes the set.
        /// </summary>
        /// <param name="setId">The ObjectId identifying the set.</param>
        [OperationContract]
        [FaultContract(typeof(SetServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RemoveSet(ObjectId setId);
        
        /// <summary>
        /// Renames the set.
        /// </summary>
        /// <param name="setId">The ObjectId identifying the set.</param>
        /// <param name="name">The new name of the set.</param>
        [OperationContract]
        [FaultContract(typeof(SetServiceFault))]
        [FaultContract(typeof(InvalidArgumentFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void RenameSet(ObjectId setId, string name);
        
        /// <summary>
        /// Sets the compare mode for the composite sessions within the set.
        /// </summary>
        /// <param name="setId">The ObjectId identifying the set.</param>
        /// <param name="type">The CompareModeType</param>
        [OperationContract]
        [FaultContract(typeof(SetServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetCompareMode(ObjectId setId, CompareModeType type);
    }
}
