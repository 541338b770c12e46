/*
 * Contract for the error display's view model. It has read-write appearance settings held as
 * strings, numbers and flags, a per-lap reset setting, and a read-only error list.
 */
using ZenteRix.Api;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.ErrorDisplay.ViewModels;
using System;

namespace ZenteRix.Plugins.ErrorDisplay.Interfaces
{
    internal interface IErrorDisplayViewModel : IDisplayViewModel
    {
        String DefaultRowBackColourPrimary { get; set; }

        String DefaultRowBackColourSecondary { get; set; }

        ErrorListViewModel Errors { get; }

        String ErrorTextFontFamily { get; set; }

        int ErrorTextFontSize { get; set; }

        String GridColour { get; set; }

        ECUResetType ResetPerLap { get; set; }

        Boolean ShowColumnHeader { get; set; }

        Boolean ShowGrid { get; set; }
    }
}
