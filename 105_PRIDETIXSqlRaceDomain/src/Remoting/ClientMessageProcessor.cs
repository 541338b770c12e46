/*
 * Routes one-way messages received from the remote side into the client's session. The constructor
 * builds a set of per-collection processors once, bound to the session's collections and key.
 * ProcessOneWayMessage picks one by the message's MessageType, and the processor applies the
 * received items through the collections' NoRepository methods. Session-level messages instead
 * move the coverage cursor and timestamps, change the session identifier, raise
 * SessionStatusChangedEventOccurred, or build and commit a configuration. Failures are logged and
 * counted on two separate counters: unknown message types as invalid messages, and thrown
 * exceptions as message exceptions.
 */
using SELNEVO.Core;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Domain.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using System;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// Processes incoming messages on the client side. This class should not be accessed outside of this assembly.
    /// </summary>
    internal class ClientMessageProcessor
    {
        /// <summary>
        /// Raised only for a StatusChangedMessage whose payload really is a
        /// SessionStatusChangedMessage. Handlers receive the new state and the message key cast to
        /// SessionKey, synchronously on the thread that called ProcessOneWayMessage.
        /// </summary>
        internal event EventHandler<SessionStatusChangedEventArgs> SessionStatusChangedEventOccurred;

        private readonly Session session;
        private readonly IClientMessagingCounters clientMessagingCounters;

        private readonly LapCollectionProcessor lapsProcessor;
        private readonly CollectionProcessor<Constant> constantsProcessor;
        private readonly CollectionProcessor<LapConstant> lapConstantsProcessor;
        private readonly CollectionProcessor<SessionDataItem> sessionDataItemsProcessor;
        private readonly CollectionProcessor<LapDataItem> lapDataItemsProcessor;
        private readonly CollectionProcessor<Marker> markersProcessor;
        private readonly MapCollectionProcessor mapsProcessor;
        private readonly LapMapCollectionProcessor lapMapsProcessor;
        private readonly EventCollectionProcessor eventsProcessor;
        private readonly ErrorCollectionProcessor errorDataProcessor;
        private readonly CanCollectionProcessor canDataProcessor;

        public ClientMessageProcessor(Session session, IClientMessagingCounters clientMessagingCounters)
        {
            this.session = session;
            this.clientMessagingCounters = clientMessagingCounters;

            // Each matcher decides which local item a received Remove refers to: laps by Number,
            // markers by MarkerGuid, constants and session items by Name, lap constants by
            // AdditionalSelector and Name, and lap items by LapNumber and Name. Only the
            // CollectionProcessor-based processors get session.Key, which they stamp onto received
            // entities. The event, error and CAN processors take neither a matcher nor a key.
            this.lapsProcessor = new LapCollectionProcessor(session.LapCollectionInternal, session.Key, (local, received) => local.Number == received.Number);
            this.markersProcessor = new CollectionProcessor<Marker>(session.Markers, session.Key, (local, received) => local.MarkerGuid == received.MarkerGuid);
            this.constantsProcessor = new CollectionProcessor<Constant>(session.Constants, session.Key, (local, received) => local.Name == received.Name);
            this.lapConstantsProcessor = new CollectionProcessor<LapConstant>(session.LapCollection.Constants, session.Key, (local, received) => local.AdditionalSelector == received.AdditionalSelector == true && local.Name == received.Name);
            this.sessionDataItemsProcessor = new CollectionProcessor<SessionDataItem>(session.Items, session.Key, (local, received) => local.Name == received.Name);
            this.lapDataItemsProcessor = new CollectionProcessor<LapDataItem>(session.LapCollection.LapItems, session.Key, (local, received) => local.LapNumber == received.LapNumber && local.Name == received.Name);
            this.eventsProcessor = new EventCollectionProcessor(session.Events);
            this.errorDataProcessor = new ErrorCollectionProcessor(session.ErrorsInternal);
            this.canDataProcessor = new CanCollectionProcessor(session.CanDataInternal);

            // Map matching ignores the map's kind: a Remove deletes the first map with that name,
            // linear or bilinear. Lap maps additionally match on LapNumber.
            this.mapsProcessor = new MapCollectionProcessor(session.Maps, (local, received) => local.Name == received.Name);
            this.lapMapsProcessor = new LapMapCollectionProcessor(session.LapCollection.Maps, (local, received) => local.Name == received.Name && local.LapNumber == received.LapNumber);
        }

        public void ProcessOneWayMessage(MessageBase messageBase)
        {
            try
            {
                // The direct casts below throw InvalidCastException when the object's runtime type
                // does not fit its MessageType. The catch then counts it as an exception, not as
                // an invalid message.
                switch (messageBase.MessageType)
                {
                    case MessageEntityType.LapMessage:
                        this.lapsProcessor.ProcessMessage((EntityMessage<Lap>)messageBase);
                        break;

                    case MessageEntityType.MarkerMessage:
                        this.markersProcessor.ProcessMessage((EntityMessage<Marker>)messageBase);
                        break;

                    case MessageEntityType.ConstantMessage:
                        this.constantsProcessor.ProcessMessage((EntityMessage<Constant>)messageBase);
                        break;

                    case MessageEntityType.LapConstantMessage:
                        this.lapConstantsProcessor.ProcessMessage((EntityMessage<LapConstant>)messageBase);
                        break;

                    case MessageEntityType.SessionDataItemMessage:
                        this.sessionDataItemsProcessor.ProcessMessage((EntityMessage<SessionDataItem>)messageBase);
                        break;

                    case MessageEntityType.LapDataItemMessage:
                        this.lapDataItemsProcessor.ProcessMessage((EntityMessage<LapDataItem>)messageBase);
                        break;

                    case MessageEntityType.LinearMapMessage:
                        this.mapsProcessor.ProcessMessage((EntityMessage<LinearMap>)messageBase);
                        break;

                    // Overload resolution on the message's generic type picks the linear or
                    // bilinear ProcessMessage, and both end in the same map collection.
                    case MessageEntityType.BilinearMapMessage:
                        this.mapsProcessor.ProcessMessage((EntityMessage<BilinearMap>)messageBase);
                        break;

                    case MessageEntityType.LapLinearMapMessage:
                        this.lapMapsProcessor.ProcessMessage((EntityMessage<LapLinearMap>)messageBase);
                        break;

                    case MessageEntityType.LapBilinearMapMessage:
                        this.lapMapsProcessor.ProcessMessage((EntityMessage<LapBilinearMap>)messageBase);
                        break;

                    case MessageEntityType.EventDataMessage:
                        this.eventsProcessor.ProcessMessage((EntityMessage<Event>)messageBase);
                        break;

                    case MessageEntityType.SessionInformationChangedMessage:
                        this.ProcessSessionInformationChangedMessage(messageBase as SessionInformationChangedMessage);
                        break;

                    case MessageEntityType.StatusChangedMessage:
                        // Uses as, so a payload of the wrong type is skipped silently, with no log
                        // and no counter.
                        var statusChangedMessage = (messageBase as SessionStatusChangedMessage);
                        if (statusChangedMessage != null)
                        {
                            this.SessionStatusChangedEventOccurred?.Invoke(this, new SessionStatusChangedEventArgs(statusChangedMessage.SessionState, (SessionKey)statusChangedMessage.MessageKey));
                        }
                        break;

                    case MessageEntityType.SessionIdentifierChangedMessage:
                        // A mismatched payload is skipped the same silent way; otherwise the
                        // session identifier is replaced from the message.
                        var nameChangedMessage = (messageBase as SessionIdentifierChangedMessage);
                        if (nameChangedMessage != null)
                        {
                            session.UpdateIdentifierInternal(nameChangedMessage.Identifier);
                        }
                    break;

                    // AddConfigurationToSession catches and logs its own exceptions.
                    // ConfigurationProcessed is therefore raised even when building or committing
                    // the configuration failed, and such a failure never reaches the exception
                    // counter.
                    case MessageEntityType.SessionConfigurationMessage:
                        var configurationchangedmessage = (SessionConfigurationMessage)messageBase;
                        this.AddConfigurationToSession(configurationchangedmessage);
                        this.session.RaiseConfigurationEvent(SessionEventType.ConfigurationProcessed,messageBase);
                        break;

                    case MessageEntityType.ErrorDataMessage:
                        this.errorDataProcessor.ProcessMessage((EntityMessage<ErrorData>)messageBase);
                        break;

                    case MessageEntityType.CanDataMessage:
                        this.canDataProcessor.ProcessMessage((EntityMessage<Repositories.CAN.CanInstance>)messageBase);
                        break;
                    // An unrecognised MessageType is logged and counted as an invalid message;
                    // nothing is thrown to the caller.
                    default:
                        this.ReportError($"Client: Unable to process message of type {messageBase.MessageType}");
                        break;
                }
            }
            catch (Exception ex)
            {
                // Catches whatever a processor throws, bad casts included, so the failure stays
                // inside this call and is logged with the full exception text.
                this.ReportException($"Client: Exception processing the message of type {messageBase.MessageType}. Error message: {ex}");
            }
        }

        /// <summary>
        /// Applies session information in two steps: the coverage cursor is set on the session,
        /// then the start and end times go to the primary channel data writer of the session's
        /// channel context.
        /// </summary>
        private void ProcessSessionInformationChangedMessage(SessionInformationChangedMessage message)
        {
            this.session.SetCoverageCursor(message.Args.CoverageCursor);
            this.session.SessionChannelContext.PrimaryChannelDataWriter.UpdateSessionTimestamps(message.Args.StartTime, message.Args.EndTime);
        }
        
        private void ReportError(string errorMessage)
        {
            Log.Error(errorMessage);
            this.clientMessagingCounters.ClientInvalidMessages.Increment();
        }

        private void ReportException(string errorMessage)
        {
            Log.Error(errorMessage);
            this.clientMessagingCounters.ClientMessageExceptions.Increment();
        }

        /// <summary>
        /// Fills one configuration from the message's six collections and commits it once, after
        /// all of them. If any step throws, Commit is skipped and the error is only logged.
        /// </summary>
        private void AddConfigurationToSession(SessionConfigurationMessage message)
        {
            try
            {
                var configuration = this.session.CreateTransientConfiguration();
                configuration.AddParameters(message.Parameters);
                configuration.AddParameterGroups(message.ParameterGroups);
                configuration.AddConversions(message.Conversions);
                configuration.AddChannels(message.Channels);
                configuration.AddEventDefinitions(message.EventDefinitions);
                configuration.AddGroups(message.ApplicationGroups);
                configuration.Commit(null);
                Log.Debug("Processed SessionConfigurationMessage for session; [{0}]", message.ToString());
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
