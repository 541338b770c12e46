/*
 * Maps a message entity type and version, both ushort values carried by a SerializerSelector, to
 * the serializer that handles it, and hands serializers out through GetInstance. The static
 * constructor builds two dictionaries: one of shared serializer objects and one of factory
 * delegates that build a new serializer on each request. It fills both once through Initialize.
 * Each dictionary value is a SortedList keyed by version, so GetInstance can pick the newest
 * registered version that does not exceed the one requested. Lookups try shared instances first,
 * fall back to factories, and throw ArgumentException when neither holds a usable version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Domain.Remoting.Serialization;
using PRIDETIX.SqlRace.Domain.Repositories.Configuration;
using PRIDETIX.SqlRace.Domain.Serialization;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Remoting
{
    /// <summary>
    /// Provides simple inversion of control container for serializers. This is
    /// a singleton class that contains the mtapping of types to the correct serializer
    /// for that type given a version. All serializer instances are reusable, instead of inidividual
    /// types being responsible for a serializer instance.
    /// </summary>
    internal static class MessageSerializerFactory
    {
        #region Static Fields

        /// <summary>
        /// Contains a map of factory methods. A factory method is a lambda expression
        /// that returns an instance of a serializer for a particular type. Generally these
        /// are grouped by serializer type. Whilst two types of serializer might have the same
        /// version, e.g. string or int serializers, they are exposed as different static
        /// methods on this class. This is the dictionary used to allow the class to be generic.
        /// The objects returned from the dictionary have to be cast to an instance of a 
        /// serializer interface.
        /// </summary>
        private static readonly Dictionary<ushort, SortedList<ushort, object>> messageTypeFactories;

        /// <summary>
        /// Contains a map of already instantiated instances, so we don't recreate instances unneccessarily.
        /// This is only for static serializers, e.g. singletons
        /// </summary>
        private static readonly Dictionary<ushort, SortedList<ushort, object>> messageTypeInstances;
        #endregion

        #region Construction and finalization

        /// <summary>
        /// Initializes static members of the <see cref="MessageSerializerFactory"/> class.
        /// </summary>
        static MessageSerializerFactory()
        {
            // Both maps are keyed by the MessageEntityType value. The SortedList under each key
            // keeps versions in ascending order, and GetInstance relies on that order when it
            // takes the last key not above the requested version.
            messageTypeFactories = new Dictionary<ushort, SortedList<ushort, object>>();
            // An object stored here is handed to every caller that resolves to its type and
            // version, so one object serves all of those requests. The factory map instead
            // produces a fresh object on every GetInstance call.
            messageTypeInstances = new Dictionary<ushort, SortedList<ushort, object>>();

            // Initialize must run after both dictionaries are assigned, because every registration
            // goes through the list getters, which lock on and index these fields; locking on a
            // null field would throw. Since this is a static constructor, it runs once before the
            // first GetInstance call, so every registration is in place before any lookup.
            Initialize();
        }

        /// <summary>
        /// Registers every serializer this factory knows about, each at version 0. GetInstance
        /// picks the highest registered version not above the request, and 0 is below every other
        /// ushort, so any requested version of a registered type resolves to these entries. For
        /// example, a request for SessionStatusRequest at version 7 returns the version 0 instance.
        /// Registering the same type and version twice replaces the earlier entry, because the
        /// register methods write through the SortedList indexer rather than calling Add.
        /// </summary>
        private static void Initialize()
        {
            // In factory registrations the lambda receives the SerializerSelector passed to
            // GetInstance, not the one registered here. A request for SessionEntities at version 2
            // therefore runs this version 0 factory but builds SessionEntitiesBinarySerializer
            // with the version 2 selector. The first type argument is the contract a caller must
            // request as T; the second only has to meet the compile-time constraint that it
            // implements that contract.
            RegisterFactory<PRIDETIX.SqlRace.Domain.Serialization.ISessionEntitiesBinarySerializer, PRIDETIX.SqlRace.Domain.Serialization.SessionEntitiesBinarySerializer>(new SerializerSelector(MessageEntityType.SessionEntities, 0), arg => new PRIDETIX.SqlRace.Domain.Serialization.SessionEntitiesBinarySerializer(arg));
            // Many registrations share the IMessageSerializer contract, so only the
            // MessageEntityType in the selector keeps them apart. The type arguments play no part
            // in the lookup key.
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.FindSessionsMessageResponseSerializer>(new SerializerSelector(MessageEntityType.FindSessionsResponse, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.FindSessionsMessageResponseSerializer(arg));
            RegisterFactory<ISessionStreamSerializer, SessionSerializer>(new SerializerSelector(MessageEntityType.Session, 0), arg => new SessionSerializer(arg));
            RegisterFactory<ISessionSummaryStreamSerializer, SessionSummarySerializer>(new SerializerSelector(MessageEntityType.SessionSummary, 0), arg => new SessionSummarySerializer(arg));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.LoadSessionMessageResponseSerializer>(new SerializerSelector(MessageEntityType.LoadSessionResponse, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.LoadSessionMessageResponseSerializer(arg));
            // This entry is registered under IXmlSerializer<SessionConfigurationBlock>, so a
            // caller resolving SessionConfigurationBlock must ask for that interface as T. The
            // SessionConfigurationMessage entry that follows is resolved as IMessageSerializer
            // instead.
            RegisterFactory<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<SessionConfigurationBlock>, PRIDETIX.SqlRace.Domain.Remoting.Serialization.SessionConfigurationSerializer>(new SerializerSelector(MessageEntityType.SessionConfigurationBlock, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.SessionConfigurationSerializer(arg));
            // SessionConfigurationMessage uses a factory rather than a shared object. Each
            // resolution builds a new SessionConfigurationMessageSerializer carrying the caller's
            // selector.
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.SessionConfigurationMessageSerializer>(new SerializerSelector(MessageEntityType.SessionConfigurationMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.SessionConfigurationMessageSerializer(arg));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.GetEventDataMessageResponseSerializer>(new SerializerSelector(MessageEntityType.GetEventDataResponse, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.GetEventDataMessageResponseSerializer(arg));
            // From here on, each entity message factory pairs a ...Message type with
            // EntityMessageSerializer over the matching entity class. It also passes the plain
            // entity MessageEntityType as a second argument: LapMessage builds
            // EntityMessageSerializer<Lap> with MessageEntityType.Lap. That second value is the
            // same one under which the entity's ISerializer instance is registered in the next
            // block, here BinaryLapSerializer.
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<Lap>>(new SerializerSelector(MessageEntityType.LapMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<Lap>(arg, MessageEntityType.Lap));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<SessionDataItem>>(new SerializerSelector(MessageEntityType.SessionDataItemMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<SessionDataItem>(arg, MessageEntityType.SessionDataItem));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LapDataItem>>(new SerializerSelector(MessageEntityType.LapDataItemMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LapDataItem>(arg, MessageEntityType.LapDataItem));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<Constant>>(new SerializerSelector(MessageEntityType.ConstantMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<Constant>(arg, MessageEntityType.Constant));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LapConstant>>(new SerializerSelector(MessageEntityType.LapConstantMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LapConstant>(arg, MessageEntityType.LapConstant));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<Marker>>(new SerializerSelector(MessageEntityType.MarkerMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<Marker>(arg, MessageEntityType.Marker));
            // Linear and bilinear maps each come in a session-level and a lap-level variant, and
            // every variant gets its own message type, entity class and factory entry.
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LinearMap>>(new SerializerSelector(MessageEntityType.LinearMapMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LinearMap>(arg, MessageEntityType.LinearMap));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LapLinearMap>>(new SerializerSelector(MessageEntityType.LapLinearMapMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LapLinearMap>(arg, MessageEntityType.LapLinearMap));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<BilinearMap>>(new SerializerSelector(MessageEntityType.BilinearMapMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<BilinearMap>(arg, MessageEntityType.BilinearMap));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LapBilinearMap>>(new SerializerSelector(MessageEntityType.LapBilinearMapMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<LapBilinearMap>(arg, MessageEntityType.LapBilinearMap));
            // Here the entity class and the enum names differ, unlike the entries above.
            // EventDataMessage pairs Event with MessageEntityType.EventData, whose shared instance
            // below is EventSerializerV1.
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<Event>>(new SerializerSelector(MessageEntityType.EventDataMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<Event>(arg, MessageEntityType.EventData));
            RegisterFactory<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<ErrorDefinition>>(new SerializerSelector(MessageEntityType.ErrorDefinitionMessage, 0), arg => new PRIDETIX.SqlRace.Domain.Remoting.Serialization.EntityMessageSerializer<ErrorDefinition>(arg, MessageEntityType.ErrorDefinition));

            // Shared instance registrations start here. Each object is created once during static
            // construction, and the same reference is returned to every caller that resolves that
            // type at any version. The constructors take no selector, so nothing in these objects
            // depends on the version requested.
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<Lap>, PRIDETIX.SqlRace.Domain.Serialization.BinaryLapSerializer>(new SerializerSelector(MessageEntityType.Lap, 0), new BinaryLapSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<SessionDataItem>, PRIDETIX.SqlRace.Domain.Serialization.BinaryItemSerializer>(new SerializerSelector(MessageEntityType.SessionDataItem, 0), new BinaryItemSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<LapDataItem>, PRIDETIX.SqlRace.Domain.Serialization.BinaryLapItemSerializer>(new SerializerSelector(MessageEntityType.LapDataItem, 0), new BinaryLapItemSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<Constant>, PRIDETIX.SqlRace.Domain.Serialization.BinaryConstantSerializer>(new SerializerSelector(MessageEntityType.Constant, 0), new BinaryConstantSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<LapConstant>, PRIDETIX.SqlRace.Domain.Serialization.BinaryLapConstantSerializer>(new SerializerSelector(MessageEntityType.LapConstant, 0), new BinaryLapConstantSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<Marker>, PRIDETIX.SqlRace.Domain.Serialization.BinaryMarkerSerializer>(new SerializerSelector(MessageEntityType.Marker, 0), new BinaryMarkerSerializer());
            // LinearMap and BilinearMap share the generic MapSerializer<T>, and the lap-scoped
            // maps share LapMapSerializer<T>. Each is closed over its own entity type, so each
            // registration is a distinct object with its own ISerializer<T> contract.
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<LinearMap>, PRIDETIX.SqlRace.Domain.Serialization.MapSerializer<LinearMap>>(new SerializerSelector(MessageEntityType.LinearMap, 0), new MapSerializer<LinearMap>());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<BilinearMap>, PRIDETIX.SqlRace.Domain.Serialization.MapSerializer<BilinearMap>>(new SerializerSelector(MessageEntityType.BilinearMap, 0), new MapSerializer<BilinearMap>());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<LapLinearMap>, PRIDETIX.SqlRace.Domain.Serialization.LapMapSerializer<LapLinearMap>>(new SerializerSelector(MessageEntityType.LapLinearMap, 0), new LapMapSerializer<LapLinearMap>());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<LapBilinearMap>, PRIDETIX.SqlRace.Domain.Serialization.LapMapSerializer<LapBilinearMap>>(new SerializerSelector(MessageEntityType.LapBilinearMap, 0), new LapMapSerializer<LapBilinearMap>());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<Event>, PRIDETIX.SqlRace.Domain.Serialization.EventSerializerV1>(new SerializerSelector(MessageEntityType.EventData, 0), new EventSerializerV1());
            // This is the ErrorDefinition counterpart of the ErrorDefinitionMessage factory above,
            // which passes MessageEntityType.ErrorDefinition to its EntityMessageSerializer.
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<ErrorDefinition>, PRIDETIX.SqlRace.Domain.Serialization.ErrorDefinitionSerializer>(new SerializerSelector(MessageEntityType.ErrorDefinition, 0), new ErrorDefinitionSerializer());

            // Request, response and notification message serializers follow, all resolved through
            // the IMessageSerializer contract. Unlike the factory group above, each is a single
            // shared object, so the same reference is returned whatever version the caller asks
            // for.
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.SessionStatusRequestMessageSerializer>(new SerializerSelector(MessageEntityType.SessionStatusRequest, 0), new SessionStatusRequestMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.SessionStatusResponseMessageSerializer>(new SerializerSelector(MessageEntityType.SessionStatusResponse, 0), new SessionStatusResponseMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.ErrorMessageSerializer>(new SerializerSelector(MessageEntityType.ErrorMessage, 0), new ErrorMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.AcknowledgementMessageSerializer>(new SerializerSelector(MessageEntityType.AcknowledgementMessage, 0), new AcknowledgementMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.ClientSubscriptionMessageSerializer>(new SerializerSelector(MessageEntityType.ClientSubscription, 0), new ClientSubscriptionMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.FindDeletedSessionsMessageSerializer>(new SerializerSelector(MessageEntityType.FindDeletedSessions, 0), new FindDeletedSessionsMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.GetSessionAssociatesMessageSerializer>(new SerializerSelector(MessageEntityType.GetSessionAssociates, 0), new GetSessionAssociatesMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.DeleteSessionMessageSerializer>(new SerializerSelector(MessageEntityType.DeleteSession, 0), new DeleteSessionMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.UndeleteSessionMessageSerializer>(new SerializerSelector(MessageEntityType.UndeleteSession, 0), new UndeleteSessionMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.RemoveSessionMessageSerializer>(new SerializerSelector(MessageEntityType.RemoveSession, 0), new RemoveSessionMessageSerializer());
            // FindSessions and LoadSession requests are shared instances, while their responses,
            // FindSessionsResponse and LoadSessionResponse, are factory registrations above.
            // Resolving a request therefore reuses one object, while resolving its response builds
            // a new one per call.
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.FindSessionsMessageSerializer>(new SerializerSelector(MessageEntityType.FindSessions, 0), new FindSessionsMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.LoadSessionMessageSerializer>(new SerializerSelector(MessageEntityType.LoadSession, 0), new LoadSessionMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.CreateSessionMessageSerializer>(new SerializerSelector(MessageEntityType.CreateSessionMessage, 0), new CreateSessionMessageSerializer());
            // XML serializers for configuration entities are registered under IXmlSerializer<T>
            // per entity, so the caller's T must name that interface. For example,
            // MessageEntityType.Parameter is resolved with GetInstance<IXmlSerializer<Parameter>>.
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<Parameter>, PRIDETIX.SqlRace.Domain.Serialization.ParameterSerializer>(new SerializerSelector(MessageEntityType.Parameter, 0), new ParameterSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<VirtualParameter>, PRIDETIX.SqlRace.Domain.Serialization.VirtualParameterSerializer>(new SerializerSelector(MessageEntityType.VirtualParameter, 0), new VirtualParameterSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<Channel>, PRIDETIX.SqlRace.Domain.Serialization.ChannelSerializer>(new SerializerSelector(MessageEntityType.Channel, 0), new ChannelSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<ApplicationGroup>, PRIDETIX.SqlRace.Domain.Serialization.ApplicationGroupSerializer>(new SerializerSelector(MessageEntityType.ApplicationGroup, 0), new ApplicationGroupSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<ParameterGroup>, PRIDETIX.SqlRace.Domain.Serialization.ParameterGroupSerializer>(new SerializerSelector(MessageEntityType.ParameterGroup, 0), new ParameterGroupSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<EventDefinition>, PRIDETIX.SqlRace.Domain.Serialization.EventDefinitionXmlSerializer>(new SerializerSelector(MessageEntityType.EventDefinition, 0), new EventDefinitionXmlSerializer());
            // XmlElement is the exception in this group: its contract is ISerializer<XElement>,
            // not IXmlSerializer. Asking for IXmlSerializer<XElement> here would fail the cast in
            // GetInstance.
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.ISerializer<System.Xml.Linq.XElement>, PRIDETIX.SqlRace.Domain.Serialization.XmlSerializer>(new SerializerSelector(MessageEntityType.XmlElement, 0), new PRIDETIX.SqlRace.Domain.Serialization.XmlSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<TableConversion>, PRIDETIX.SqlRace.Domain.Serialization.TableConversionXmlSerializer>(new SerializerSelector(MessageEntityType.TableConversion, 0), new TableConversionXmlSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<TextConversion>, PRIDETIX.SqlRace.Domain.Serialization.TextConversionXmlSerializer>(new SerializerSelector(MessageEntityType.TextConversion, 0), new TextConversionXmlSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<RationalConversion>, PRIDETIX.SqlRace.Domain.Serialization.RationalConversionXmlSerializer>(new SerializerSelector(MessageEntityType.RationalConversion, 0), new RationalConversionXmlSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Domain.Serialization.IXmlSerializer<FormulaConversion>, PRIDETIX.SqlRace.Domain.Serialization.FormulaConversionXmlSerializer>(new SerializerSelector(MessageEntityType.FormulaConversion, 0), new FormulaConversionXmlSerializer());
            // The GetEventData request is a shared instance, but its response,
            // GetEventDataResponse, is built by a factory registered above. Each GetInstance call
            // for the response therefore returns a new object.
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.GetEventDataMessageSerializer>(new SerializerSelector(MessageEntityType.GetEventData, 0), new GetEventDataMessageSerializer());

            // Each Pda request type and its response type are separate MessageEntityType values,
            // so each direction needs its own registration and is resolved independently.
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.PdaRequestMessageSerializer>(new SerializerSelector(MessageEntityType.PdaRequestMessage, 0), new PdaRequestMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.PdaRequestMessageResponseSerializer>(new SerializerSelector(MessageEntityType.PdaRequestMessageResponse, 0), new PdaRequestMessageResponseSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.PdaStatisticsRequestMessageSerializer>(new SerializerSelector(MessageEntityType.PdaStatisticsRequestMessage, 0), new PdaStatisticsRequestMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.PdaStatisticsRequestResponseSerializer>(new SerializerSelector(MessageEntityType.PdaStatisticsMessageResponse, 0), new PdaStatisticsRequestResponseSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.PdaTimerangeRequestMessageSerializer>(new SerializerSelector(MessageEntityType.PdaTimerangeRequestMessage, 0), new PdaTimerangeRequestMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.TimerangeRequestResponseSerializer>(new SerializerSelector(MessageEntityType.TimerangeMessageResponse, 0), new TimerangeRequestResponseSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.PdaSampleRequestMessageSerializer>(new SerializerSelector(MessageEntityType.PdaSampleRequestMessage, 0), new PdaSampleRequestMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.PdaSampleRequestResponseSerializer>(new SerializerSelector(MessageEntityType.PdaSampleRequestMessageResponse, 0), new PdaSampleRequestResponseSerializer());
            // The data-adding messages (channel, row, synchro and channel block) are separate
            // entity types, each with its own shared serializer object.
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.AddChannelDataMessageSerializer>(new SerializerSelector(MessageEntityType.AddChannelDataMessage, 0), new AddChannelDataMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.AddRowDataMessageSerializer>(new SerializerSelector(MessageEntityType.AddRowDataMessage, 0), new AddRowDataMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.AddSynchroDataMessageSerializer>(new SerializerSelector(MessageEntityType.AddSynchroDataMessage, 0), new AddSynchroDataMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.AddChannelDataBlockMessageSerializer>(new SerializerSelector(MessageEntityType.AddChannelDataBlockMessage, 0), new AddChannelDataBlockMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.SessionTimerangeRequestMessageSerializer>(new SerializerSelector(MessageEntityType.SessionTimerangeRequestMessage, 0), new SessionTimerangeRequestMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.DataItemGetBinaryDataMessageResponseSerializer>(new SerializerSelector(MessageEntityType.DataItemGetBinaryDataMessageResponse, 0), new DataItemGetBinaryDataMessageResponseSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.SessionAssociationMessageSerializer>(new SerializerSelector(MessageEntityType.AssociationMessage, 0), new SessionAssociationMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.UpdateSessionIdentifierMessageSerializer>(new SerializerSelector(MessageEntityType.UpdateSessionIdentifierMessage, 0), new UpdateSessionIdentifierMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.CloseSessionMessageSerializer>(new SerializerSelector(MessageEntityType.CloseSession, 0), new CloseSessionMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.EndDataMessageSerializer>(new SerializerSelector(MessageEntityType.EndData, 0), new EndDataMessageSerializer());
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.HeartBeatMessageSerializer>(new SerializerSelector(MessageEntityType.HeartBeatMessage, 0), new HeartBeatMessageSerializer());
            // This is the last registration. A message type missing from Initialize cannot be
            // resolved: GetInstance throws ArgumentException for it once both lists come up empty.
            RegisterInstance<PRIDETIX.SqlRace.Messaging.Interface.IMessageSerializer, PRIDETIX.SqlRace.Domain.Remoting.Serialization.SessionStatusChangedMessageSerializer>(new SerializerSelector(MessageEntityType.StatusChangedMessage, 0), new SessionStatusChangedMessageSerializer());
        }

        /// <summary>
        /// Registers a specific instance of a serializer with this factory
        /// </summary>
        /// <typeparam name="T">Type of serializer to register</typeparam>
        /// <typeparam name="V">Concrete type of serializer</typeparam>
        /// <param name="contractInfo">Information about the serializer</param>
        /// <param name="instance">Specifies the instance of the serializer</param>
        private static void RegisterInstance<T, V>(SerializerSelector contractInfo, T instance) where V : T
        {
            // First of all check to see if we already have a list of instances with 
            // this message type
            SortedList<ushort, object> instances = GetInstanceListForMessageType(contractInfo.MessageEntityType);

            // Now set the instance
            instances[contractInfo.MessageVersion] = instance;
        }

        /// <summary>
        /// Registers a specific instance factory method with this factory
        /// </summary>
        /// <typeparam name="T">Type of serializer to register</typeparam>
        /// <typeparam name="V">Concrete type of serializer</typeparam>
        /// <param name="contractInfo">Information about the serializer</param>
        /// <param name="instanceFactory">Specifies the instance factory</param>
        private static void RegisterFactory<T, V>(SerializerSelector contractInfo, Func<SerializerSelector, T> instanceFactory) where V : T
        {
            // First of all check to see if we already have a list of factories with 
            // this message type
            SortedList<ushort, object> factories = GetFactoryListForMessageType(contractInfo.MessageEntityType);

            // Now set the factory
            factories[contractInfo.MessageVersion] = instanceFactory;
        }

        /// <summary>
        /// Gets a defensively instantiated collection of instance factory methods
        /// for the specified message type
        /// </summary>
        /// <param name="messageEntityType">Specified the type of message to get the list for</param>
        /// <returns>A list of methods that can be used to obtain an instance of a serializer</returns>
        private static SortedList<ushort, object> GetFactoryListForMessageType(ushort messageEntityType)
        {
            // First of all check to see if we already have a list of factories with 
            // this message type
            SortedList<ushort, object> factories;
            // The lock makes the check and the Add one step. Without it, two threads asking for
            // the same unseen message type could both reach Add, and the second Add would throw on
            // the duplicate key. Locking on the dictionary itself works because the field is
            // readonly and assigned once in the static constructor.
            lock (messageTypeFactories)
            {
            // Any message type, registered or not, ends up with an entry here. A GetInstance call
            // for an unknown type leaves an empty SortedList behind before it throws.
            if (messageTypeFactories.TryGetValue(messageEntityType, out factories))
                return factories;

            // If not allocate a new list
            factories = new SortedList<ushort, object>();

            // And add it to our collection
            messageTypeFactories.Add(messageEntityType, factories);
            // Returns the same list reference that was just stored, so writes made through it by
            // RegisterFactory land in the map.
            return factories;
            }
        }

        /// <summary>
        /// Gets a defensively instantiated collection of already allocated serializer instances
        /// for the specified message type
        /// </summary>
        /// <param name="messageEntityType">Specified the type of message to get the list for</param>
        /// <returns>A list of instances that can be returned to the consumer</returns>
        private static SortedList<ushort, object> GetInstanceListForMessageType(ushort messageEntityType)
        {
            // First of all check to see if we already have a list of instances with 
            // this message type
            SortedList<ushort, object> instances;
            // Same get-or-add pattern as the factory list, but with its own lock, so instance-list
            // and factory-list lookups do not block each other.
            lock (messageTypeInstances)
            {
            // On a miss a new empty list is added. This also happens for factory-only types,
            // because GetInstance checks the instance list for them first.
            if (messageTypeInstances.TryGetValue(messageEntityType, out instances))
                return instances;

            // If not allocate a new list
            instances = new SortedList<ushort, object>();

            // And add it to our collection
            messageTypeInstances.Add(messageEntityType, instances);
            // The returned list is the one now held in the dictionary, so the RegisterInstance
            // write through it is visible to later GetInstance calls.
            return instances;
            }
        }

        /// <summary>
        /// Gets an instance of a serializer for the specified message type
        /// </summary>
        /// <typeparam name="T">Type of serializer to return</typeparam>
        /// <param name="contractInfo">Specifies the serializer contract info</param>
        /// <returns>An instance of serializer</returns>
        public static T GetInstance<T>(SerializerSelector contractInfo)
        {
            // First check to see if we already have a collection of instances of this type
            SortedList<ushort, object> instances = GetInstanceListForMessageType(contractInfo.MessageEntityType);

            // Get the lower instances
            ushort instanceKey = instances.Keys.LastOrDefault(x => x <= contractInfo.MessageVersion);

            // Lookup the object instance
            object instance;
            // SortedList keys are ascending, so LastOrDefault with x <= requested version yields
            // the highest registered version not above it. With versions 0 and 3 registered, a
            // request for 2 picks 0 and a request for 5 picks 3. When no key qualifies,
            // LastOrDefault returns 0, and TryGetValue(0) then fails too, since a key of 0 would
            // have qualified. An empty list, or one whose versions all exceed the request,
            // therefore falls through to the factories. The cast throws InvalidCastException if T
            // is unrelated to the stored object.
            if (instances.TryGetValue(instanceKey, out instance))
                return (T)instance;

            // If we get this far create a new one
            SortedList<ushort, object> factoryInstances = GetFactoryListForMessageType(contractInfo.MessageEntityType);

            // Get the lower instances
            ushort factoryKey = factoryInstances.Keys.LastOrDefault(x => x <= contractInfo.MessageVersion);

            // Get the object
            object factoryInstance;
            // Factories use the same version selection. The stored delegate is cast back to
            // Func<SerializerSelector, T> and called with the caller's selector each time; the
            // result is not stored, so each call returns a new object. The ArgumentException below
            // is reached only when neither list holds a key at or below the requested version. Its
            // message shows the type and version as numbers.
            if (factoryInstances.TryGetValue(factoryKey, out factoryInstance))
            {
                // Invoke the lambda factory delegate
                return ((Func<SerializerSelector, T>)factoryInstance)(contractInfo);
            }

            // Throw an exception as we didn't find the correct version
            throw new ArgumentException(string.Format("No factory for type {0} suitable for version {1}", contractInfo.MessageEntityType, contractInfo.MessageVersion));
        }
        #endregion
    }
}
