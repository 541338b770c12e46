/*
 * Contract for building a page view model from a Page model.
 */
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Pages;

namespace ZenteRix.Host.Interfaces.Docking;

internal interface IPageViewModelFactory
{
    IPageViewModel Create(Page page);
}
