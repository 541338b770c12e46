/*
 * Declares the settings a display's properties panel edits, on top of IDisplayPropertiesViewModel.
 * These cover which columns show, the event text font, the grid, priority-based colouring per
 * level and what the search string includes.
 */
using System.Windows.Media;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;


namespace ZenteRix.Plugins.EventDisplay.Interfaces
{
    interface IEventDisplayPropertiesViewModel : IDisplayPropertiesViewModel
    {
        bool ShowColumnHeader { get; set; }
        bool ShowEventGroupNameColumn { get; set; }
        bool ShowEventIdColumn { get; set; }
        bool ShowEventPriorityIconColumn { get; set; }
        /// <summary>
        /// Font family and grid colour use WPF media types here, whereas IEventDisplayViewModel
        /// holds them as strings.
        /// </summary>
        FontFamily EventTextFontFamily { get; set; }
        int EventTextFontSize { get; set; }
        bool ShowGrid { get; set; }
        Color GridColour { get; set; }
        bool EnablePriorityBasedColouringLow { get; set; }
        bool EnablePriorityBasedColouringMedium { get; set; }
        bool EnablePriorityBasedColouringHigh { get; set; }
        bool IncludeEventIdInSearchString { get; set; }
        bool IncludeGroupNameInSearchString { get; set; }
        bool PersistSearchTextInWorkbook { get; set; }
    }
}
