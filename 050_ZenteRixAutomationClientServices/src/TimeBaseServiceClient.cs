/*
 * Turns base-class notifications about a time base into public .NET events. The constructor hands
 * the time base id to TimeBaseServiceClientBase, and the two overrides re-raise cursor and range
 * changes to subscribers. Unlike the other clients in this namespace, it carries no COM
 * attributes.
 */
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// Provides the actual implementation of the <see cref="TimeBaseServiceClient"/>.
    /// </summary>
    public sealed class TimeBaseServiceClient : TimeBaseServiceClientBase
    {
        public TimeBaseServiceClient(ObjectId timeBaseId) : base(timeBaseId)
        {

        }

        public delegate void OnCursorPointChangedDelegate(long point);
        public event OnCursorPointChangedDelegate? OnCursorPointChanged;

        protected override void RaiseCursorPointChanged(long point)
        {
           // With no subscribers the null-conditional call does nothing, so notifications before
           // any handler is attached are dropped.
           OnCursorPointChanged?.Invoke(point);
        }

        public delegate void OnTimeBaseChangedDelegate(long startTime, long endTime);
        public event OnTimeBaseChangedDelegate? OnTimeBaseChanged;

        protected override void RaiseTimeBaseChanged(long startTime, long endTime)
        {
            // startTime and endTime are passed to handlers in that order, unchanged.
            OnTimeBaseChanged?.Invoke(startTime, endTime);
        }
    }
}
