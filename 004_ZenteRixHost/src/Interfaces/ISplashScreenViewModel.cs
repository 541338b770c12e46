/*
 * Splash screen view model with a settable status message and version text.
 */
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Host.Interfaces;

internal interface ISplashScreenViewModel : IViewModel
{
    string StatusMessage { get; set; }

    string Version { get; set; }
}
