/*
 * Creates the message channel controller at run time from the messaging assembly, which is loaded
 * by its full strong name, so this assembly needs only the controller interface. It finds the
 * first type whose simple name is MessageChannelController and builds it with its parameterless
 * constructor. It then configures the controller with the port, the serializer lookup and the
 * latest serialization version.
 */
using System;
using System.Linq;
using System.Reflection;
using PRIDETIX.SqlRace.Common;
using PRIDETIX.SqlRace.Messaging.Interface;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.InversionOfControl
{
    static class MessagingFactory
    {
        public static IMessageChannelController CreateChannelController(int portNumber, Func<MessageEntityType, MessageVersion, IMessageSerializer> getSerializer)
        {
            try
            {
                const string assemblyName = "PRIDETIX.SqlRace.Messaging, Version=1.0.0.0, Culture=neutral, PublicKeyToken=1e46fe04a5a5696a";
                var assName = new AssemblyName(assemblyName);

                var assembly = Assembly.Load(assName);
                var allTypes = assembly.GetTypes();

                var factoryType = allTypes.FirstOrDefault(type => type.Name == "MessageChannelController");

                if (factoryType != null)
                {
                    var newChannelController = (IMessageChannelController)Activator.CreateInstance(factoryType);
                    newChannelController.Configure(portNumber, getSerializer, MessageSerializerFactory.GetLatestSerializationVersion());

                    return newChannelController;
                }
            }
            catch (Exception e)
            {
                Log.Write(LoggerEventType.Error, string.Format("Failed to load messaging assembly: {0}", e));
            }
            // Null is returned both when no such type exists and when loading, casting or
            // Configure throws, so callers must check for it.
            return null;
        }
    }
}
