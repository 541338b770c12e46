/*
 * Controls recorders for COM and .NET callers by forwarding the recorder ObjectId to
 * AutomationService, which is inherited from the base class with IRecorderService as the contract.
 * It has three methods: read, start and stop.
 */
using ZenteRix.Automation.Api;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// Provides the actual implementation of the <see cref="RecorderServiceClient"/>.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IRecorderServiceClient))]
    [ProgId("ATLAS10.RecorderServiceClient")]
    [Guid("D1403E89-EF84-4191-BCA8-563CD7590599")]
    public sealed class RecorderServiceClient : AutomationServiceClientNoCallbackBase<RecorderServiceClient, IRecorderService>, IRecorderServiceClient
    {
        public Recorder GetRecorder(ObjectId recorderId)
        {
            return AutomationService.GetRecorder(recorderId);
        }
        /// <summary>
        /// Forwards the start request only and returns nothing; GetRecorder is the way to read the
        /// recorder afterwards.
        /// </summary>
        public void StartRecorder(ObjectId recorderId)
        {
            AutomationService.StartRecorder(recorderId);
        }
        /// <summary>
        /// Uses the same recorder id as StartRecorder; no local state is kept between the two
        /// calls.
        /// </summary>
        public void StopRecorder(ObjectId recorderId)
        {
            AutomationService.StopRecorder(recorderId);
        }
    }
}
