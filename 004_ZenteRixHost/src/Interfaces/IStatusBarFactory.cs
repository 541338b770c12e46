/*
 * Produces the views that make up the status bar.
 */
using System.Collections.Generic;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Host.Interfaces;

internal interface IStatusBarFactory
{
    IEnumerable<IView> CreateViews();
}
