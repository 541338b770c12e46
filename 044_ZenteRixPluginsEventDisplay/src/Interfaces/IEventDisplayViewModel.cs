/*
 * Declares the display's own view model, combining IDisplayViewModel with IScopedActiveViewModel.
 * It repeats the properties view model's settings, with font family and grid colour as strings. It
 * adds selection while panning, the current search text and the selected tab index.
 */
using ZenteRix.Api.Presentation.ViewModels;


namespace ZenteRix.Plugins.EventDisplay.Interfaces
{
    interface IEventDisplayViewModel : IDisplayViewModel, IScopedActiveViewModel
    {
        bool ShowColumnHeader { get; set; }
        bool ShowEventGroupNameColumn { get; set; }
        bool ShowEventIdColumn { get; set; }
        bool ShowEventPriorityIconColumn { get; set; }
        string EventTextFontFamily { get; set; }
        int EventTextFontSize { get; set; }
        bool ShowGrid { get; set; }
        /// <summary>
        /// This setting has no counterpart in IEventDisplayPropertiesViewModel.
        /// </summary>
        bool SelectEventWhenPanning { get; set; }
        string GridColour { get; set; }
        bool IncludeEventIdInSearchString { get; set; }
        bool IncludeGroupNameInSearchString { get; set; }
        bool PersistSearchTextInWorkbook { get; set; }
        bool EnablePriorityBasedColouringLow { get; set; }
        bool EnablePriorityBasedColouringMedium { get; set; }
        bool EnablePriorityBasedColouringHigh { get; set; }
        string SearchText { get; set; }
        int TabControlSelectedIndex { get; set; }
    }
}
