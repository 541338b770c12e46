using System;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Events;

namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
	/// <summary>
	/// Adds an event with one zero value at the timestamp; the result is always 0.
	/// </summary>
	internal sealed class SetEventProcessor
		: IProcessor
	{
		private readonly ISessionInternalProxyFactory sessionInternalProxyFactory;

		private EventDefinition definition;

		private ISessionInternal session;

		public double CurrentValue { get; }

		public SetEventProcessor(ISessionInternalProxyFactory sessionInternalProxyFactory)
		{
			this.sessionInternalProxyFactory = sessionInternalProxyFactory;
		}

		public double Execute(
			IExecutionContext executionContext,
			string eventName,
			string description,
			string group,
			int type,
			bool shouldPersist,
			long timestamp)
		{
			// Evaluate the session instance as soon as possible, in case the session is becoming stale
			if (session == null)
			{
				// The wrapped session is fixed at the first call; a later context with another
				// instance identifier throws.
				session = sessionInternalProxyFactory.Create(executionContext.Session);
			}
			else if (session.InstanceIdentifier != executionContext.Session.InstanceIdentifier)
			{
				throw new InvalidOperationException("Cached session instance ID does not match instance ID of session in execution context");
			}

			bool isSessionStillAlive = !session.Disposed;

			try
			{
				// The definition is looked up or created once and then reused until a dispose
				// clears it.
				if (isSessionStillAlive
					&& (definition == null)
					&& !EventDefinitionHelper.TryGetOrCreateEventDefinition(session, eventName, description, group, type, shouldPersist, out definition))
				{
					// If the definition cannot be obtained, no event is added, and the next call
					// tries again.
					isSessionStillAlive = false;
				}

				if (isSessionStillAlive)
				{
#pragma warning disable CA1062
					session.Events.AddEventData(
						definition.EventDefinitionId,
						group,
						timestamp,
						new double[1]);
#pragma warning restore CA1062
				}
			}
			catch (ObjectDisposedException)
			{
				// Edge case - happens here if session was disposed between the isSessionStillAlive check above
				// and when the collections are accessed in AddEventData.
				// Set the definition to null in case it's now out of date
				definition = null;
			}

			// Don't set CurrentValue to value in execution context as it may no longer be valid
			return CurrentValue;
		}
	}
}
