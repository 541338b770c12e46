using System;

namespace PRIDETIX.SqlRace.Common.Events
{
    public interface IEventSubscription
    {
        /// <summary>
        /// Gets or sets the subscription token.
        /// </summary>
        /// <value>The subscription token.</value>
        SubscriptionToken SubscriptionToken { get; set; }

        /// <summary>
        /// Gets the execution strategy for this subscription.
        /// </summary>
        Action<object[]> GetExecutionStrategy();

        /// <summary>
        /// Checking this first avoids calling GetExecutionStrategy when the subscription has no
        /// strategy.
        /// </summary>
        bool HasExecutionStrategy();
    }
}
