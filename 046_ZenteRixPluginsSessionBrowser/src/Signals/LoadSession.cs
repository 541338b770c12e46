/*
 * Signal that carries the selected session data to its handlers, together with the load strategy
 * to apply and, through the second constructor, a session set number.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.Signals
{
    internal class LoadSession : SignalBase<ISelectedSessionData>
    {
        public LoadSession(ISelectedSessionData data, SessionLoadStrategy sessionLoadStrategy)
            : base(data)
        {
            this.SessionLoadStrategy = sessionLoadStrategy;
        }

        public LoadSession(ISelectedSessionData data, SessionLoadStrategy sessionLoadStrategy, int sessionSetNumber)
            : base(data)
        {
            this.SessionLoadStrategy = sessionLoadStrategy;
            this.SessionSetNumber = sessionSetNumber;
        }

        public SessionLoadStrategy SessionLoadStrategy { get; }

        /// <summary>
        /// Left at 0 by the first constructor; unlike the strategy, it can still be changed after
        /// construction.
        /// </summary>
        public int SessionSetNumber { get; set; }
    }
}
