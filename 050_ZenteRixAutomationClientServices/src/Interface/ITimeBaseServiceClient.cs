using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    /// <summary>
    /// TimeBase service interface
    /// </summary>
    [ComVisible(true)]
    [Guid("FC69FE19-3552-41FF-939F-3593E361EDFB")]
    public interface ITimeBaseServiceClient
    {
        /// <summary>
        /// Gets the timebase with the indicated Id. 
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <remarks>It will be throw an error, if no timebase will be found with the given timeBaseId.</remarks>
        /// <returns>Returns a TimeBase object of the indicated timebase Id.</returns>
        TimeBase GetTimeBase(ObjectId timeBaseId);

        /// <summary>
        /// Sets the cursor value.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <param name="time">Time in milliseconds</param>
        [ComVisible(false)]
        void SetCursor(ObjectId timeBaseId, long time);

        /// <summary>
        /// Sets the cursor to the specified distance.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <param name="time">Time in milliseconds</param>
        void SetCursorVba(ObjectId timeBaseId, double time);

        /// <summary>
        /// Sets a timebase to the start and end time window in milliseconds.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <param name="startTime">Timebase start time</param>
        /// <param name="endTime">Timebase end time</param>
        [ComVisible(false)]
        void SetTimeBase(ObjectId timeBaseId, long startTime, long endTime);

        /// <summary>
        /// Sets a timebase to the start and end time window in milliseconds.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <param name="startTime">Timebase start time</param>
        /// <param name="endTime">Timebase end time</param>
        void SetTimeBaseVba(ObjectId timeBaseId, double startTime, double endTime);

        /// <summary>
        /// Sets the timebase to span a specified lap.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <param name="lapNumber">Lap number</param>
        /// <remarks>It will be throw an error, if the lapNumber is out of range of the session's lap count.</remarks>
        void SetTimeBaseByLap(ObjectId timeBaseId, short lapNumber);

        /// <summary>
        /// Sets the timebase to span from the beginning of the specified starting lap to the end of the specified ending lap.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <param name="lapNumberStart">start lap number</param>
        /// <param name="lapNumberEnd">end lap number</param>
        /// <remarks>It will be throw an error, if changes are disabled, or timebase is busy.</remarks>
        void SetTimeBaseByLaps(ObjectId timeBaseId, short lapNumberStart, short lapNumberEnd);

        /// <summary>
        /// Sets the timebase to the fastest lap of session.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <remarks>It will be throw an error, if changes are disabled, or timebase is busy.</remarks>
        void SetTimeBaseFastestLap(ObjectId timeBaseId);

        /// <summary>
        /// Sets the cursor to the first occurrence of a specific distance-, and optionally lap number.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <param name="distance">Distance in meters</param>
        /// <remarks>It will be throw an error, if changes are disabled, timebase is busy, or no session data exist at the timebase cursor time.</remarks>
        void SetCursorToDistance(ObjectId timeBaseId, double distance);

        /// <summary>
        /// Sets the cursor to the first occurrence of a specific distance-, and optionally lap number.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        /// <param name="distance">Distance in meters</param>
        /// <param name="lapNumber">Lap number</param>
        /// <remarks>It will be throw an error, if changes are disabled, timebase is busy, or no session data exist at the timebase cursor time.</remarks>
        void SetCursorToDistanceIntoLap(ObjectId timeBaseId, double distance, short lapNumber);

        /// <summary>
        /// Subscribes timebase changes.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        void SubscribeTimeBaseChanged(ObjectId timeBaseId);

        /// <summary>
        /// Unsubscribes timebase changes.
        /// </summary>
        /// <param name="timeBaseId">Identification</param>
        void UnsubscribeTimeBaseChanged(ObjectId timeBaseId);
    }
}
