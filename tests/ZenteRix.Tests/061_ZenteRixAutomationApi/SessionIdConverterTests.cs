using System;
using System.ComponentModel;
using Xunit;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Constants;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Tests.P061
{
    public class SessionIdConverterTests
    {
        [Fact]
        public void SessionIdRoundTripsThroughAValue()
        {
            var id = new SessionId { CompositeSession = Guid.NewGuid(), Set = Guid.NewGuid(), Session = Guid.NewGuid() };

            var value = Value.CreateFromInstance(id);
            var back = (SessionId)value.GetInstance();

            // The text form is the three ids joined by semicolons, in the order composite session,
            // set, session.
            Assert.Equal($"{id.CompositeSession.Id};{id.Set.Id};{id.Session.Id}", value.Data);
            Assert.Equal(id.CompositeSession, back.CompositeSession);
            Assert.Equal(id.Set, back.Set);
            Assert.Equal(id.Session, back.Session);
        }

        [Fact]
        public void BlankPartsAreEmptyAndMalformedTextIsRefused()
        {
            var converter = TypeDescriptor.GetConverter(typeof(SessionId));
            var set = Guid.NewGuid();

            // An empty part becomes an empty id rather than a parse failure.
            var setOnly = (SessionId)converter.ConvertFromInvariantString($";{set};");
            Assert.True(setOnly.CompositeSession.IsEmpty);
            Assert.Equal(set, setOnly.Set.Id);
            Assert.True(setOnly.Session.IsEmpty);
            // Three empty parts give an id that is empty as a whole.
            Assert.True(((SessionId)converter.ConvertFromInvariantString(";;")).IsEmpty);

            // Two parts instead of three, and a part that is not a GUID, are both refused with
            // NotSupportedException.
            Assert.Throws<NotSupportedException>(() => converter.ConvertFromInvariantString($"{set};{set}"));
            Assert.Throws<NotSupportedException>(() => converter.ConvertFromInvariantString($"{set};not-a-guid;"));
        }
    }
}
