/*
 * Shared base for messaging channels. It resolves message serializers through a factory passed in
 * at construction and caches them per type and version. It also exposes error, received and sent
 * events, which subclasses raise through the protected helpers. Close drops both the factory and
 * the cache, and serializer lookups after that return null.
 */
using System;
using System.Collections.Concurrent;
using PRIDETIX.SqlRace.Messaging.Interface;
using PRIDETIX.SqlRace.Common;


namespace PRIDETIX.SqlRace.Messaging
{
    internal abstract class ChannelBase
    {
        private Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializerfunc;
        /// <summary>
        /// Cache keyed by type times 65535 plus version. A null result from the factory is stored
        /// too, so a type and version with no serializer reaches the factory only once.
        /// </summary>
        private ConcurrentDictionary<uint, IMessageSerializer> serializerCache = new ConcurrentDictionary<uint, IMessageSerializer>();

        protected ChannelBase(Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializerfunc)
        {
            this.getSerializerfunc = getSerializerfunc;
        }

        public event EventHandler<MessagingErrorEventArgs> ErrorOccurred;

        public event EventHandler<MessageEventArgs> MessageReceived;

        public event EventHandler<MessageEventArgs> MessageSent;

        protected void Close()
        {
            getSerializerfunc = null;
            serializerCache = null;
        }

        protected IMessageSerializer GetSerializer(MessageEntityType messageType, MessageVersion version)
        {
            try
            {
                IMessageSerializer serializer;
                // Example: type 2 with version 3 gives 2*65535+3 = 131073.
                var key = (uint) messageType*65535 + (ushort) version;
                if (!serializerCache.TryGetValue(key, out serializer))
                {
                    serializer = getSerializerfunc(messageType, version);
                    if (serializer == null)
                    {
                        Log.Info("ChannelBase:GetSerializer, no serializer for message {0}, version: {1}", messageType, version);
                    }
                    // If two threads race here, each may call the factory, but TryAdd keeps only
                    // the first entry; this call still returns its own result.
                    serializerCache.TryAdd(key, serializer);
                }

                return serializer;
            }
            catch (Exception ex)
            {
                // Any failure is logged and turned into a null result rather than thrown. This
                // includes a lookup after Close has set the cache to null.
                Log.Error(ex, "ChannelBase:GetSerializer, error getting serializer for message {0}, version: {1}", messageType, version);
            }

            return null;
        }

        protected void RaiseErrorOccurredEvent(ChannelBase channel, MessagingErrorEventArgs errorEventArgs)
        {
            if (ErrorOccurred != null) ErrorOccurred(channel, errorEventArgs);
        }

        protected void RaiseMessageReceivedEvent(ChannelBase channel, MessageEventArgs messageEventArgs)
        {
            if (MessageReceived != null) MessageReceived(channel, messageEventArgs);
        }

        protected void RaiseMessageSentEvent(ChannelBase channel, MessageEventArgs messageEventArgs)
        {
            if (MessageSent != null) MessageSent(channel, messageEventArgs);
        }
    }
}
