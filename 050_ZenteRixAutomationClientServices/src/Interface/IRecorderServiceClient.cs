/*
 * Declares a COM-visible contract to read a recorder by ObjectId and to start or stop it.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    [ComVisible(true)]
    [Guid("F760AC82-E65E-4407-8996-99169C72E59C")]
    public interface IRecorderServiceClient
    {
        Recorder GetRecorder(ObjectId recorderId);

        void StartRecorder(ObjectId recorderId);

        void StopRecorder(ObjectId recorderId);
    }
}
