/*
 * Window layout contract exposing two error filter view models, one for the active display and one
 * global, plus the active display's title and whether it has a filter.
 */
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Plugins.ErrorFilterDisplay.Interfaces
{
    internal interface IErrorFilterDisplayViewModel : IWindowLayout
    {
        IErrorFilterViewModel ActiveDisplayErrorFilterViewModel { get; }
        bool ActiveDisplayHasErrorFilter { get; }
        string ActiveDisplayTitle { get; }
        IErrorFilterViewModel GlobalErrorFilterViewModel { get; }
    }
}
