/*
 * Builds a page group view model from a PageGroup, taking a callback for title changes.
 */
using System;
using ZenteRix.Api.Model;
using ZenteRix.Host.Interfaces.Presentation;

namespace ZenteRix.Host.Interfaces.Docking;

internal interface IPageGroupsViewModelFactory
{
    IPageGroupViewModel Create(PageGroup pageGroup, Action titleChangedCallback);
}
