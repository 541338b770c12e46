/*
 * Command that can always run and ignores its parameter; Execute passes the GoTo window identity
 * from the plugin resources to the view service's OpenOrActivateWindow.
 */
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.GoTo.Properties;

namespace ZenteRix.Plugins.GoTo.Commands;

internal sealed class OpenGoToCommand : CommandBase
{
    private readonly IViewService viewService;

    public OpenGoToCommand(IViewService viewService)
    {
        this.viewService = viewService;
    }

    public override bool CanExecute(object? parameter)
    {
        return true;
    }

    public override void Execute(object? parameter)
    {
        viewService.OpenOrActivateWindow(Resources.GoToWindowIdentity);
    }
}
