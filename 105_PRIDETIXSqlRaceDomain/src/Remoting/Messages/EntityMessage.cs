using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting.Messages
{

    #region Generic Message

    /// <summary>
    /// This class wraps an entity to be sent between a the data recorder and the SqlRace database.
    /// The generic allows this message to wrap ANY of the SqlRace entities
    /// </summary>
    /// <typeparam name="T">The type of the wrapped entity.</typeparam>
    internal class EntityMessage<T> : MessageBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityMessage&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="sessionKey">The session id.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="item">The item.</param>
        /// <param name="actionType">Type of the action.</param>
        /// <param name="messageEntityType">Type of the message entity.</param>
        public EntityMessage(SessionKey sessionKey, string connectionString, T item, ItemActionType actionType, MessageEntityType messageEntityType)
            : this(sessionKey, connectionString, new List<T>{item}, actionType, messageEntityType)            
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityMessage&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="sessionKey">The session id.</param>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="items">The items.</param>
        /// <param name="actionType">Type of the action.</param>
        /// <param name="messageEntityType">Type of the message entity.</param>
        public EntityMessage(SessionKey sessionKey, string connectionString, List<T> items, ItemActionType actionType, MessageEntityType messageEntityType)
            : base(messageEntityType, sessionKey)
        {
            // The items list is stored, not copied, so later changes by the caller show through
            // this message.
            ConnectionString = connectionString;
            // The single-item constructor wraps its item in a new one-element list, so Items
            // always holds a list.
            Items = items;
            ActionType = actionType;
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the connection string.
        /// </summary>
        public string ConnectionString { get; }


        /// <summary>
        /// Gets the items.
        /// </summary>
        public List<T> Items { get; private set; }

        /// <summary>
        /// Gets the type of the action.
        /// </summary>
        public ItemActionType ActionType { get; private set; }
        #endregion

        #region ToString
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Gives the entity type name, for example "Entity type Lap, message type ..."; it does
            // not show how many items there are.
            return $"Entity type {typeof(T).Name}, message type {MessageType}";
        }
        #endregion
    }
    #endregion

}
