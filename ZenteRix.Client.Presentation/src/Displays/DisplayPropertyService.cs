using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Workbooks;

namespace ZenteRix.Client.Presentation.Displays
{
    /// <summary>
    /// <see cref="IDisplayPropertyService"/>: a display property is kept in its display's model under the property's
    /// name. Making it global copies the value of the properties' display to every display of that type in the open
    /// workbook (on its pages, floated in other displays, or the workbook's own), marks the workbook dirty and announces
    /// it with <see cref="WorkbookDisplayPropertyChanged"/>, on which the displays of the type show the value.
    /// </summary>
    public sealed class DisplayPropertyService : IDisplayPropertyService
    {
        private readonly ISignalBus signalBus;
        private readonly IWorkbookService workbookService;

        public DisplayPropertyService(IWorkbookService workbookService, ISignalBus signalBus)
        {
            this.workbookService = workbookService;
            this.signalBus = signalBus;
        }

        public void MakeGlobalValue(IDisplayPropertiesViewModel displayPropertiesViewModel, string propertyName)
        {
            var displayViewModel = displayPropertiesViewModel.DisplayViewModel;
            var source = displayViewModel?.Display;
            var workbook = workbookService.CurrentWorkbook;
            if (source == null || workbook == null || !source.Values.TryGetValue(propertyName, out var value))
            {
                return;
            }

            foreach (var display in AllDisplays(workbook.Pages.SelectMany(p => p.Displays).Concat(workbook.Displays))
                         .Where(d => d.DisplayType == source.DisplayType))
            {
                display.SetValue(propertyName, value);
            }

            workbookService.SetWorkbookDirty();
            signalBus.Send(new WorkbookDisplayPropertyChanged(new WorkbookDisplayPropertyDetails(displayViewModel.Key, propertyName)));
        }

        private static IEnumerable<Display> AllDisplays(IEnumerable<Display> displays)
        {
            return displays.SelectMany(d => new[] { d }.Concat(AllDisplays(d.Displays)));
        }
    }
}
