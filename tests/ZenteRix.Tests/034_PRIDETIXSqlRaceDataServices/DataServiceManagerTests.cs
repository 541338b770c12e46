using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using PRIDETIX.SqlRace.Common.ConfigurationStore;
using PRIDETIX.SqlRace.Common.IoC;
using PRIDETIX.SqlRace.DataServices;
using PRIDETIX.SqlRace.DataServices.Interfaces;
using PRIDETIX.SqlRace.Domain;
using Xunit;

namespace ZenteRix.Tests.P034
{
    public class DataServiceManagerTests
    {
        private sealed class LowPassFilter : ITransformMetadata
        {
            public List<ArgumentDefinition> TransformArguments { get; } = new List<ArgumentDefinition>
            {
                new ArgumentDefinition("Frequency", "Cut-off frequency", "Hz"),
            };
            public string Description => "Low pass filter";
            public string Name => "LowPassFilter";
            public string Suffix => "_lp";
            public bool RecomputeAllOnNewData => true;
        }

        private sealed class FilterService : ITransformDataService, IDisposable
        {
            public readonly ManualResetEventSlim Initialized = new ManualResetEventSlim();
            public ISettingsStore Store;
            public bool Disposed;
            public string Name => "Filters";
            public string Description => "Filters";
            public Mode Mode => Mode.Manual;
            public bool Configured => Store != null;
            public void Initialize(ISettingsStore settingsStore) { Store = settingsStore; Initialized.Set(); }
            public ParameterDataAccessBase CreatePda(Session session, Parameter sourceParameter, ParameterSummary outputParameterSummary, ITransformMetadata transform, double[] transformArgs) => null;
            public void Dispose() => Disposed = true;
        }

        /// <summary>
        /// The settings store as composition hands it to the data services.
        /// </summary>
        private sealed class StoreLocator : IServiceLocator
        {
            private readonly ISettingsStore store;
            public StoreLocator(ISettingsStore store) => this.store = store;
            public object GetService(Type serviceType) => GetInstance(serviceType);
            public object GetInstance(Type serviceType) => serviceType == typeof(ISettingsStore) ? store : null;
            public object GetInstance(Type serviceType, string key) => GetInstance(serviceType);
            public IEnumerable<object> GetAllInstances(Type serviceType) => new[] { GetInstance(serviceType) };
            public TService GetInstance<TService>() => (TService)GetInstance(typeof(TService));
            public TService GetInstance<TService>(string key) => GetInstance<TService>();
            public IEnumerable<TService> GetAllInstances<TService>() => new[] { GetInstance<TService>() };
        }

        [Fact]
        public void RegisteredTransformServiceIsInitializedWithTheSettingsStoreAndDisposedWithTheManager()
        {
            Assert.Throws<ApplicationException>(() => DataServiceManager.CreateDataServiceManager());

            var folder = Directory.CreateTempSubdirectory("p034-").FullName;
            Core.Initialize();
            var store = new SettingsStore(new XmlSettingsRepository(folder, "settings.xml"));
            ServiceLocator.SetLocatorProvider(() => new StoreLocator(store));
            DataServiceManager.InitializedByComposition = true;

            var manager = DataServiceManager.CreateDataServiceManager();
            var service = new FilterService();
            var transform = new LowPassFilter();
            manager.RegisterService(service, transform);
            manager.InitializeRegisteredDataServices();

            Assert.True(service.Initialized.Wait(TimeSpan.FromSeconds(10)));
            Assert.Same(store, service.Store);
            Assert.Contains(transform, manager.GetTransforms());
            Assert.Equal("Speed:Transform=LowPassFilter:Frequency=50,", manager.ConstructParameterIdentifier("Speed", transform, new[] { 50.0 }));

            manager.Dispose();
            Assert.True(service.Disposed);
        }
    }
}
