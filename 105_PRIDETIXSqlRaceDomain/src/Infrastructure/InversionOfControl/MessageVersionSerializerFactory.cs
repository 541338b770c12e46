/*
 * Keeps a version-sorted table of serializers for each message entity type. A lookup picks the
 * serializer registered at the highest version not above the requested one. A plain instance fills
 * one version slot. A factory registration also builds a copy of itself for every later enum
 * version, so it answers newer requests until a later registration replaces that slot. The highest
 * version seen by any registration is tracked for callers that ask which version to write.
 */
using PRIDETIX.SqlRace.Messaging.Interface;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    using PRIDETIX.SqlRace.Common;

    internal class MessageVersionSerializerFactory
    {
        private readonly ConcurrentDictionary<MessageEntityType, SortedList<MessageVersion, ISelectableSerializer>>
            messageTypeInstances =
                new ConcurrentDictionary<MessageEntityType, SortedList<MessageVersion, ISelectableSerializer>>();

        /// <summary>
        /// Starts at the enum's zero value and only grows, because it is the maximum of every
        /// registered selector version.
        /// </summary>
        private MessageVersion latestSerializationVersion;

        public void RegisterInstance(ISelectableSerializer instance)
        {
            latestSerializationVersion = UpdateLatestSerializationVersion(instance.selector.MessageVersion);
            RegisterSerializer(instance);
        }

        /// <summary>
        /// Replaces any serializer already stored at the same type and version. The warning is
        /// skipped for the shims that RegisterFactory builds.
        /// </summary>
        private void RegisterSerializer(ISelectableSerializer instance, bool warnForDuplicate = true)
        {
            var list = GetListForMessageType(messageTypeInstances, instance.selector.MessageEntityType);

            if (warnForDuplicate)
            {
                if (list.ContainsKey(instance.selector.MessageVersion))
                {
                    Log.Warn("Overwritting serialiser selector for type [{0}] version [{1}]", instance.selector.MessageEntityType, instance.selector.MessageVersion);
                }
            }

            list[instance.selector.MessageVersion] = instance;
        }


        public void RegisterFactory(ISelectableFactorySerializer instanceFactory)
        {
            latestSerializationVersion = UpdateLatestSerializationVersion(instanceFactory.selector.MessageVersion);
            GetListForMessageType(messageTypeInstances, instanceFactory.selector.MessageEntityType)[instanceFactory.selector.MessageVersion] = instanceFactory;

            RegisterSerializer(instanceFactory);

            //register a shim for all versions later than this one
            foreach (var version in Enum.GetValues(typeof(MessageVersion)).Cast<MessageVersion>().Where(version => version > instanceFactory.selector.MessageVersion))
            {
                RegisterSerializer(instanceFactory.BuildNewWith(version), false);
            }
        }

        private MessageVersion UpdateLatestSerializationVersion(MessageVersion selectorVersion)
        {
            // Compares the underlying ushort values; for example, a latest of 2 and a selector of
            // 1 keep 2.
            return (MessageVersion)Math.Max((ushort)latestSerializationVersion, (ushort)selectorVersion);
        }

        /// <summary>
        /// Adds an empty table on first use, so even a failed lookup leaves an entry for that type.
        /// </summary>
        SortedList<MessageVersion, ISelectableSerializer> GetListForMessageType(ConcurrentDictionary<MessageEntityType, SortedList<MessageVersion, ISelectableSerializer>> messageTypeLookup, MessageEntityType messageEntityType)
        {
            messageTypeLookup.TryGetValue(messageEntityType, out var instances);

            if (instances != null)
            {
                return instances;
            }

            instances = new SortedList<MessageVersion, ISelectableSerializer>();
            messageTypeLookup.TryAdd(messageEntityType, instances);

            return instances;

        }

        public T GetInstance<T>(SerializerSelector selector)
        {
            if (TryGetInstance<T>(selector, out T result))
            {
                return result;
            }

            throw new ArgumentException($"No entity of type {selector.MessageEntityType} suitable for version {selector.MessageVersion}");
        }

        public bool TryGetInstance<T>(SerializerSelector selector, out T result)
        {
            var instances = GetListForMessageType(messageTypeInstances, selector.MessageEntityType);

            // With versions 1 and 3 registered, a request for 2 picks 1 and a request for 5 picks
            // 3. If nothing is at or below the request, the enum's zero value is tried, which
            // matches only a serializer registered under it.
            var version = instances.Keys.Where(x => x <= selector.MessageVersion).LastOrDefault();

            if (instances.TryGetValue(version, out ISelectableSerializer selectableResult))
            {
                // The cast throws InvalidCastException if the stored serializer is not a T.
                result = (T)selectableResult;
                return true;
            }

            result = default;
            return false;
        }

        internal MessageVersion GetLatestSerializationVersion()
        {
            return latestSerializationVersion;
        }
    }
}
