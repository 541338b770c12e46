using System.Collections.Generic;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;
using ZenteRix.Api.Signals;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Presentation.ParameterProperties;
using ZenteRix.Client.Presentation.Workbooks;
using ZenteRix.Platform.Serialization;

namespace ZenteRix.Tests.ClientPresentation
{
    public sealed class ParameterPropertyServiceTests
    {
        private readonly SignalBus signalBus = new SignalBus();
        private readonly WorkbookService workbookService;
        private readonly ParameterPropertyService service;
        private readonly List<string> announced = new List<string>();

        public ParameterPropertyServiceTests()
        {
            // No session, dialog, environment, scheduler or recorder service is reached on these paths.
            workbookService = new WorkbookService(signalBus, null, new JsonFileSerializer(), null, null, null, null,
                new ParameterSetProviderCacheService(), new Logger(nameof(ParameterPropertyServiceTests)));
            service = new ParameterPropertyService(workbookService, signalBus);

            var workbook = workbookService.CreateDefaultWorkbook();
            var speed = new ParameterModel { MappedIdentifier = "vCar:Chassis" };
            speed.SetValue("DisplayMaximum", 350.0);
            speed.SetValue("Color", "#FF0000FF");
            workbook.Parameters.Add(speed);
            workbookService.SetCurrentWorkbook(workbook);
            // Recorded as "identifier/property" so whole sequences, and their order, can be
            // compared.
            signalBus.Subscribe<ParameterPropertyChanged>(s => announced.Add($"{s.Data.Identifier}/{s.Data.PropertyName}"));
        }

        [Fact]
        public void ClearedGlobalValueIsGoneAndAnnouncedAndTheWorkbookIsDirty()
        {
            Assert.True(service.HasGlobalValue("vCar:Chassis", "DisplayMaximum"));
            // A parameter that is not in the workbook has no global value. This is not an error.
            Assert.False(service.HasGlobalValue("nEngine:Chassis", "DisplayMaximum"));

            service.ClearGlobalValue("vCar:Chassis", "DisplayMaximum");

            Assert.False(service.HasGlobalValue("vCar:Chassis", "DisplayMaximum"));
            // Clearing one property leaves the parameter's other values.
            Assert.True(service.HasGlobalValue("vCar:Chassis", "Color"));
            Assert.Equal(new[] { "vCar:Chassis/DisplayMaximum" }, announced);
            Assert.True(workbookService.IsCurrentWorkbookDirty);
        }

        [Fact]
        public void ResetSignalDropsEveryGlobalValueOnceFollowed()
        {
            // The service is not yet subscribed, so the reset must change nothing.
            signalBus.Send(new ResetParameterModels());
            Assert.True(service.HasGlobalValue("vCar:Chassis", "Color"));

            // Called twice on purpose. Each value below is announced once, so a repeated setup
            // must not add a second handler.
            service.SetupParameterResetSubscriber();
            service.SetupParameterResetSubscriber();
            signalBus.Send(new ResetParameterModels());

            Assert.False(service.HasGlobalValue("vCar:Chassis", "Color"));
            // The reset removes the parameter models themselves, not only their values.
            Assert.Empty(workbookService.CurrentWorkbook.Parameters);
            // Announced in the order the values were set on the model.
            Assert.Equal(new[] { "vCar:Chassis/DisplayMaximum", "vCar:Chassis/Color" }, announced);
            Assert.True(workbookService.IsCurrentWorkbookDirty);
        }
    }
}
