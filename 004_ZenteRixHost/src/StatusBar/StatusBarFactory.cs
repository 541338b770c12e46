using System.Collections.Generic;
using System.Linq;
using Autofac;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Host.Interfaces;

namespace ZenteRix.Host.StatusBar
{
    /// <summary>
    /// Creates a view for each registered status bar item, with its view model (both resolved from the
    /// program's container) as data context.
    /// </summary>
    internal sealed class StatusBarFactory : IStatusBarFactory
    {
        private readonly ILifetimeScope lifetimeScope;
        private readonly IInternalStatusBarRegistry statusBarRegistry;

        public StatusBarFactory(ILifetimeScope lifetimeScope, IInternalStatusBarRegistry statusBarRegistry)
        {
            this.lifetimeScope = lifetimeScope;
            this.statusBarRegistry = statusBarRegistry;
        }

        public IEnumerable<IView> CreateViews()
        {
            return statusBarRegistry.StatusBarRegistrations.Select(registration =>
            {
                var view = (IView)lifetimeScope.Resolve(registration.ViewType);
                view.DataContext = lifetimeScope.Resolve(registration.ViewModelType);
                return view;
            }).ToList();
        }
    }
}
