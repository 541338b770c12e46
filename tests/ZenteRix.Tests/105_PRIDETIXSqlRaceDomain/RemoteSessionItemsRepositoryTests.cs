using System;
using System.Collections.Generic;
using System.Reflection;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using Xunit;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// Removing session data items of a remote session sends remove messages to the server.
    /// </summary>
    public class RemoteSessionItemsRepositoryTests
    {
        /// <summary>
        /// Answers each call on the interface through a function; unanswered value types give their default.
        /// </summary>
        public class Stub : DispatchProxy
        {
            private Func<MethodInfo, object[], object> answer;

            public static T Create<T>(Func<MethodInfo, object[], object> answer)
            {
                var proxy = DispatchProxy.Create<T, Stub>();
                ((Stub)(object)proxy).answer = answer;
                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var value = answer(targetMethod, args);
                if (value == null && targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void))
                {
                    return Activator.CreateInstance(targetMethod.ReturnType);
                }

                return value;
            }
        }

        private readonly List<MessageBase> sent = new List<MessageBase>();

        private RemoteSessionItemsRepository CreateRepository()
        {
            var key = SessionKey.NewKey();
            var channel = Stub.Create<PRIDETIX.SqlRace.Messaging.Interface.IClientChannel>((m, a) =>
            {
                if (m.Name == nameof(IMessageChannel.SendMessage))
                {
                    sent.Add((MessageBase)a[0]);
                }
                return null;
            });
            var manager = Stub.Create<IRemoteConnectionManager>((m, a) => m.Name == nameof(IRemoteConnectionManager.GetClientChannel) ? channel : null);
            var context = Stub.Create<ISessionContext>((m, a) => m.Name == "get_" + nameof(ISessionContext.SessionKey) ? key : null);
            return new RemoteSessionItemsRepository(context, manager, Stub.Create<IClientMessagingCounters>((m, a) => null));
        }

        [Fact]
        public void RemovingOneItemSendsARemoveMessage()
        {
            CreateRepository().Remove(new SessionDataItem("Driver", "A"));

            Assert.Equal(ItemActionType.Remove, ((EntityMessage<SessionDataItem>)Assert.Single(sent)).ActionType);
        }

        [Fact]
        public void RemovingAListOfItemsSendsARemoveMessage()
        {
            CreateRepository().Remove(new List<SessionDataItem> { new SessionDataItem("Driver", "A"), new SessionDataItem("Team", "B") });

            Assert.Equal(ItemActionType.Remove, ((EntityMessage<SessionDataItem>)Assert.Single(sent)).ActionType);
        }
    }
}
