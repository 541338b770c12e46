using System.Collections.Generic;
using PRIDETIX.SqlRace.Domain;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataProviders;
using PRIDETIX.SqlRace.Domain.Infrastructure.Performance;
using PRIDETIX.SqlRace.Domain.Remoting;
using PRIDETIX.SqlRace.Domain.Remoting.Messages;
using PRIDETIX.SqlRace.Messaging.Interface;
using SELNEVO.Core;
using Xunit;
using Fake = ZenteRix.Tests.P002.ParameterViewModelTests.Fake;

namespace ZenteRix.Tests.P105
{
    /// <summary>
    /// Removing session data items of a remote session sends remove messages to the server.
    /// </summary>
    public class RemoteSessionItemsRepositoryTests
    {
        private readonly List<MessageBase> sent = new List<MessageBase>();

        private RemoteSessionItemsRepository CreateRepository()
        {
            var key = SessionKey.NewKey();
            var channel = Fake.Create<PRIDETIX.SqlRace.Messaging.Interface.IClientChannel>((m, a) =>
            {
                if (m == nameof(IMessageChannel.SendMessage))
                {
                    sent.Add((MessageBase)a[0]);
                }
                return null;
            });
            var manager = Fake.Create<IRemoteConnectionManager>((m, a) => m == nameof(IRemoteConnectionManager.GetClientChannel) ? channel : null);
            var context = Fake.Create<ISessionContext>((m, a) => m == "get_" + nameof(ISessionContext.SessionKey) ? key : null);
            return new RemoteSessionItemsRepository(context, manager, Fake.Create<IClientMessagingCounters>((m, a) => null));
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
