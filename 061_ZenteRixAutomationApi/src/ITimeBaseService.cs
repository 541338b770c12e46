namespace ZenteRix.Automation.Api
{
    using System.ServiceModel;

    using CoreWCF.Web;

    using ZenteRix.Automation.Api.Faults;
    using ZenteRix.Automation.Api.Models;

    /// <summary>
    /// Service contract for time base events published by the server
    /// </summary>
    [ServiceContract]
    public interface ITimeBaseCallbackService
    {
        /// <summary>
        /// Called when a time base cursor point has changed
        /// </summary>
        /// <param name="point">The cursor point that has changed</param>
        [OperationContract]
        void OnCursorPointChanged(long point);

        /// <summary>
        /// Called when a time base has changed
        /// </summary>
        /// <param name="startTime">The start time of the new time base</param>
        /// <param name="endTime">The endTime of the new time base</param>
        [OperationContract]
        void OnTimeBaseChanged(long startTime, long endTime);
    }
    
    /// <summary>
    /// Interface of ITimeBaseService
    /// </summary>
    [AutomationService("TimeBase")]
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ITimeBaseCallbackService))]
    public interface ITimeBaseService : ITimeBaseServiceWeb, IAutomationService
    {
        /// <summary>
        /// Subscribe for time base changed messages.
        /// </summary>
        /// <param name="timeBaseId">The id of the time base.</param>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        void SubscribeTimeBaseChanged(ObjectId timeBaseId);

        /// <summary>
        /// Unsubscribe for time base changed messages
        /// </summary>
        /// <param name="timeBaseId">The id of the time base.</param>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        void UnsubscribeTimeBaseChanged(ObjectId timeBaseId);
    }


    /// <summary>
    /// Interface of ITimeBaseServiceWeb
    /// </summary>
    [AutomationService("TimeBase")]
    [ServiceContract]
    public interface ITimeBaseServiceWeb : IAutomationService
    {
        /// <summary>
        /// Gets the time base.
        /// </summary>
        /// <param name="timeBaseId">The ObjectId identifying the time base.</param>
        /// <returns>The TimeBase.</returns>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        [WebGet(ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Wrapped)]
        TimeBase GetTimeBase(ObjectId timeBaseId);

        /// <summary>
        /// Sets the time base cursor.
        /// </summary>
        /// <param name="timeBaseId">The ObjectId identifying the time base.</param>
        /// <param name="time">The new cursor time.</param>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetCursor(ObjectId timeBaseId, long time);
        
        /// <summary>
        /// Sets the cursor time based on the distance to the base of the time base.
        /// </summary>
        /// <param name="timeBaseId">The ObjectId identifying the time base.</param>
        /// <param name="distance">The distance to the base of the time base.</param>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetCursorToDistance(ObjectId timeBaseId, double distance);

        /// <summary>
        /// Sets the cursor time based on the distance to the base of the time base into the current lap.
        /// </summary>
        /// <param name="timeBaseId">The ObjectId identifying the time base.</param>
        /// <param name="distance">The distance to the base of the time base into the lap.</param>
        /// <param name="lapNumber">The lap number to set the cursor into.</param>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetCursorToDistanceIntoLap(ObjectId timeBaseId, double distance, short lapNumber);

        /// <summary>
        /// Sets the time base to a custom time range.
        /// </summary>
        /// <param name="timeBaseId">The ObjectId identifying the time base.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetTimeBase(ObjectId timeBaseId, long startTime, long endTime);

        /// <summary>
        /// Sets the time base to the start and end of the specified lap.
        /// </summary>
        /// <param name="timeBaseId">The ObjectId identifying the time base.</param>
        /// <param name="lapNumber">The lap number.</param>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetTimeBaseByLap(ObjectId timeBaseId, short lapNumber);

        /// <summary>
        /// Sets the time base to the start and end of the laps specified.
        /// </summary>
        /// <param name="timeBaseId">The ObjectId identifying the time base.</param>
        /// <param name="lapNumberStart">The start lap number.</param>
        /// <param name="lapNumberEnd">The end lap number.</param>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetTimeBaseByLaps(ObjectId timeBaseId, short lapNumberStart, short lapNumberEnd);
        
        /// <summary>
        /// Sets the time base to the start and end of the fastest lap.
        /// </summary>
        /// <param name="timeBaseId">The ObjectId identifying the time base.</param>
        [OperationContract]
        [FaultContract(typeof(TimeBaseServiceFault))]
        [WebInvoke(Method = "POST", ResponseFormat = WebMessageFormat.Json, RequestFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        void SetTimeBaseFastestLap(ObjectId timeBaseId);
    }
}
