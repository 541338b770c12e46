using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Xunit;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterBrowser;
using ZenteRix.Client.Platform;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Presentation.ParameterBrowser;

namespace ZenteRix.Tests.P059
{
    /// <summary>
    /// The parameter browser's search, through the controller its view model is given: with a session loaded and no
    /// display active, the loaded set is browsed, and the filter text keeps the parameters whose identifier, name or
    /// description holds it (any case).
    /// </summary>
    public sealed class ParameterBrowserSearchTests
    {
        [Fact]
        public void FilterTextKeepsTheParametersThatHoldItInAnyCase()
        {
            var folder = Directory.CreateTempSubdirectory("p059-").FullName;
            using var container = BuildContainer(folder);
            ClientPlatform.SessionLoadingTests.LoadSessionFile(container);
            using var controller = container.Resolve<IParameterBrowserController>();
            var changes = 0;
            controller.FilteredParametersChanged += (s, e) => changes++;

            controller.Refresh();
            controller.FilterText = "SPEED";

            Assert.NotNull(controller.SelectedCompositeSessionContainerController);
            Assert.Equal("vCar:Chassis", Assert.Single(controller.FilteredParameters).Identifier);

            controller.FilterText = "rpm";

            Assert.Empty(controller.FilteredParameters);
            Assert.Equal(2, changes);
        }

        private static IContainer BuildContainer(string folder)
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new ClientPlatformModule());
            builder.RegisterType<SignalBus>().As<ISignalBus>().SingleInstance();
            builder.Register(c => new Logger(nameof(ParameterBrowserSearchTests))).As<ILogger>();
            builder.RegisterType<NoClipboard>().As<IClipboardService>();
            builder.RegisterInstance(new ConfigurationService(Path.Combine(folder, "user.config"))).As<IConfigurationService>();
            // As ClientPresentationModule registers them (the module itself also names WPF types).
            builder.RegisterType<ActiveDisplayManager>().As<IActiveDisplayManager>().SingleInstance();
            builder.RegisterType<SelectedParameterPresenterRegistry>().As<ISelectedParameterPresenterRegistry>().SingleInstance();
            builder.RegisterType<ParameterBrowserController>().As<IParameterBrowserController>();
            return builder.Build();
        }

        /// <summary>
        /// The session service takes a clipboard; nothing is copied here.
        /// </summary>
        private sealed class NoClipboard : IClipboardService
        {
            public void CopyToClipboard(string text)
            {
                throw new InvalidOperationException("Nothing is copied in these tests.");
            }

            public IEnumerable<T> GetItemsOfType<T>() => Enumerable.Empty<T>();
        }
    }
}
