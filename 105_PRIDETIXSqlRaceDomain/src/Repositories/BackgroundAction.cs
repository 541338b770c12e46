namespace PRIDETIX.SqlRace.Domain.Repositories
{
    using System;

    /// <summary>
    ///  Provides a class for saving actions that need to be saved.
    /// </summary>
    internal class BackgroundAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundAction"/> class. 
        /// </summary>
        /// <param name="action">The action to be performed.</param>
        /// <param name="backgroundActionType">The type of action.</param>
        /// <param name="sessionKey">The session key of the session for this action.</param>
        public BackgroundAction(Action action, BackgroundActionType backgroundActionType, Guid sessionKey)
        {
            this.Action = action;
            this.BackgroundActionType = backgroundActionType;
            this.SessionKey = sessionKey;
        }

        /// <summary>
        /// Gets the Action.
        /// </summary>
        public Action Action { get; private set; }
        
        /// <summary>
        /// Gets the <see cref="BackgroundActionType"/>.
        /// </summary>
        public BackgroundActionType BackgroundActionType { get; private set; }
        
        /// <summary>
        /// Gets the session key associated with the action.
        /// </summary>
        public Guid SessionKey { get; private set; }

        /// <summary>
        /// Overriden to return a string.
        /// </summary>
        /// <returns>a string of the action being performed.</returns>
        public override string ToString()
        {
            // The output holds only the session key and action type, not the action itself.
            return string.Format(
                "SessionKey {0}, BackgroundActionType {1}",
                this.SessionKey,
                this.BackgroundActionType);
        }
    }
}
