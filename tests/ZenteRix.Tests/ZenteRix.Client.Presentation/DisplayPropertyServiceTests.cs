using System;
using System.Reflection;
using Xunit;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Presentation.Workbooks;
using ZenteRix.Platform.Serialization;

namespace ZenteRix.Tests.ClientPresentation
{
    public sealed class DisplayPropertyServiceTests
    {
        /// <summary>
        /// A display (and its properties) as far as the service reads them: its model, its type's key.
        /// </summary>
        public class DisplayStandIn : DispatchProxy
        {
            internal Display Display { get; set; }

            internal IDisplayViewModel ViewModel { get; set; }

            /// <summary>
            /// Answers only the getters the service reads. Any other member throws with its name,
            /// so a new read by the service fails here by name instead of passing on a null.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                return targetMethod.Name switch
                {
                    "get_Display" => Display,
                    "get_Key" => Display.DisplayType,
                    "get_DisplayViewModel" => ViewModel,
                    _ => throw new NotSupportedException(targetMethod.Name)
                };
            }
        }

        [Fact]
        public void GlobalValueReachesEveryDisplayOfTheTypeAndIsAnnounced()
        {
            var signalBus = new SignalBus();
            // No session, dialog, environment, scheduler or recorder service is reached on this path.
            var workbookService = new WorkbookService(signalBus, null, new JsonFileSerializer(), null, null, null, null,
                new ParameterSetProviderCacheService(), new Logger(nameof(DisplayPropertyServiceTests)));
            var workbook = workbookService.CreateDefaultWorkbook();
            var source = new Display { Identity = "bar1", DisplayType = "BarDisplay" };
            source.SetValue("BarColour", "Red");
            // This display sits inside a display of another type, not on the page, so the value
            // must reach nested displays of the type and not only the page's own.
            var floated = new Display { Identity = "bar2", DisplayType = "BarDisplay" };
            var other = new Display { Identity = "numeric1", DisplayType = "NumericDisplay" };
            other.Displays.Add(floated);
            workbook.Pages.Add(new Page { Identity = "page1", Displays = { source, other } });
            workbookService.SetCurrentWorkbook(workbook);
            WorkbookDisplayPropertyDetails announced = null;
            signalBus.Subscribe<WorkbookDisplayPropertyChanged>(s => announced = s.Data);

            var display = DispatchProxy.Create<IDisplayViewModel, DisplayStandIn>();
            ((DisplayStandIn)(object)display).Display = source;
            var properties = DispatchProxy.Create<IDisplayPropertiesViewModel, DisplayStandIn>();
            ((DisplayStandIn)(object)properties).ViewModel = display;
            new DisplayPropertyService(workbookService, signalBus).MakeGlobalValue(properties, "BarColour");

            Assert.Equal("Red", floated.GetValue<string>("BarColour"));
            // The numeric display is of another type, so it must get no value at all, not even an
            // empty one.
            Assert.False(other.Values.ContainsKey("BarColour"));
            // The signal names the display type and property, not the display the value came from.
            Assert.Equal(("BarDisplay", "BarColour"), (announced.DisplayType, announced.PropertyName));
            Assert.True(workbookService.IsCurrentWorkbookDirty);
        }
    }
}
