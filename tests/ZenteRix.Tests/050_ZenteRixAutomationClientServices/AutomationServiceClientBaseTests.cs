using System;
using Xunit;
using ZenteRix.Automation.Client;
using ZenteRix.Automation.Client.Services;

namespace ZenteRix.Tests.P050
{
    public class AutomationServiceClientBaseTests
    {
        private sealed class UnreachableClient : AutomationServiceClientBase<IDisposable>
        {
            protected override IDisposable GetAutomationService() => null;
        }

        [Fact]
        public void FailedConnectionGoesToTheGivenExceptionHandler()
        {
            Exception handled = null;
            // GetAutomationService returns null, so the call cannot reach a service. The result is
            // default(int), 0, and the failure goes only to the handler.
            var result = new UnreachableClient().Call(service => 1, null, e => handled = e);

            Assert.Equal(0, result);
            Assert.IsType<ConnectionFailedException>(handled);
        }
    }
}
