/*
 * Contract for building a tool window view model from a ToolWindow model.
 */
using ZenteRix.Api.Model;
using ZenteRix.Host.Interfaces.Presentation;

namespace ZenteRix.Host.Interfaces.Docking;

internal interface IToolWindowViewModelFactory
{
    IToolWindowViewModel Create(ToolWindow toolWindow);
}
