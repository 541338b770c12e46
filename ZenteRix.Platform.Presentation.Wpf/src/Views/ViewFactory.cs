using System;
using System.Windows;
using Autofac;
using Autofac.Core;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Platform.Presentation.Wpf.Views
{
    /// <summary>
    /// <see cref="IViewFactory"/> over the program's container: resolves the registered view and view model
    /// and makes the view model the view's data context.
    /// </summary>
    public sealed class ViewFactory : IViewFactory
    {
        private readonly ILifetimeScope lifetimeScope;
        private readonly IViewRegistry viewRegistry;

        public ViewFactory(ILifetimeScope lifetimeScope, IViewRegistry viewRegistry)
        {
            this.lifetimeScope = lifetimeScope;
            this.viewRegistry = viewRegistry;
        }

        public TView CreateView<TView>(string name) where TView : class
        {
            return CreateView<TView>(name, null);
        }

        public IView CreateView(string name)
        {
            return CreateView<IView>(name);
        }

        public TView CreateViewWithViewModelParameters<TView>(string name, Parameter[] viewModelParameters) where TView : class
        {
            return CreateView<TView>(name, null, viewModelParameters);
        }

        public TView CreateView<TView>(string name, IWindow owner) where TView : class
        {
            return CreateView<TView>(name, owner, new Parameter[0]);
        }

        private TView CreateView<TView>(string name, IWindow owner, Parameter[] viewModelParameters) where TView : class
        {
            var registration = viewRegistry.GetRegistration(name);
            if (registration == null)
            {
                return null;
            }

            var view = Resolve(registration.ViewInterface, new Parameter[0]);
            if (registration.ViewModelInterface != null && (view is IView || view is FrameworkElement))
            {
                var viewModel = Resolve(registration.ViewModelInterface, viewModelParameters);
                if (view is IView atlasView)
                {
                    atlasView.DataContext = viewModel;
                }
                else
                {
                    ((FrameworkElement)view).DataContext = viewModel;
                }
            }

            if (owner != null && view is Window window)
            {
                window.Owner = owner as Window;
            }

            return view as TView;
        }

        /// <summary>
        /// The registered type from the container; a concrete view or view model that a plug-in registered with the
        /// view service only (not with the container) is built from the container's services.
        /// </summary>
        private object Resolve(Type type, Parameter[] parameters)
        {
            var scope = lifetimeScope.IsRegistered(type) || type.IsAbstract
                ? lifetimeScope
                : lifetimeScope.BeginLifetimeScope(builder => builder.RegisterType(type));
            return scope.Resolve(type, parameters);
        }
    }
}
