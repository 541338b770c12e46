/*
 * Event data naming, by its id, the client an event concerns; IServerChannel's ConnectionClosed
 * event uses it.
 */
using System;

namespace PRIDETIX.SqlRace.Messaging.Interface
{
    public class MessagingClientEventArgs : EventArgs
    {
        #region Public constructors

        public MessagingClientEventArgs(Guid clientId)
        {
            ClientId = clientId;
        }

        #endregion

        #region Public properties

        public Guid ClientId { get; private set; }

        #endregion
    }
}
