using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autofac.Core;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;

namespace ZenteRix.Platform.Presentation.Wpf.Views
{
    /// <summary>
    /// <see cref="IViewService"/> over the view registry and the view factory: a window opened by name stays
    /// the one instance of that name (a window that only hides itself is shown again) until it is closed.
    /// </summary>
    public sealed class ViewService : IViewService
    {
        private readonly IViewFactory viewFactory;
        private readonly IViewRegistry viewRegistry;
        private readonly Dictionary<string, Window> openWindows = new Dictionary<string, Window>();

        public ViewService(IViewRegistry viewRegistry, IViewFactory viewFactory)
        {
            this.viewRegistry = viewRegistry;
            this.viewFactory = viewFactory;
        }

        public void Register<TView, TViewModel>(string name)
        {
            viewRegistry.RegisterView(name, typeof(TView), typeof(TViewModel));
        }

        public void CloseOpenViewModels<TViewModel>(Func<TViewModel, bool> match)
        {
            foreach (var window in openWindows.Values.ToList())
            {
                if (window.DataContext is TViewModel viewModel && match(viewModel))
                {
                    window.Close();
                }
            }
        }

        public void OpenOrActivateWindow(string name)
        {
            OpenWindow(name);
        }

        public System.Windows.Window OpenOrActivateWindow(string name, params Parameter[] viewModelParameters)
        {
            OpenWindow(name, viewModelParameters);
            return openWindows.TryGetValue(name, out var window) ? window : null;
        }

        public IEnumerable<TViewModel> GetOpenViewModels<TViewModel>()
        {
            return openWindows.Values.Select(w => w.DataContext).OfType<TViewModel>().ToList();
        }

        public void OpenWindow(string name)
        {
            OpenWindow(name, new Parameter[0]);
        }

        public void OpenWindow(string name, params Parameter[] viewModelParameters)
        {
            if (openWindows.TryGetValue(name, out var openWindow))
            {
                openWindow.Show();
                openWindow.Activate();
                return;
            }

            var window = CreateWindow(name, viewModelParameters);
            if (window == null)
            {
                return;
            }

            window.Closed += (sender, e) => openWindows.Remove(name);
            openWindows[name] = window;
            window.Show();
        }

        public void OpenDialogWindow(string name, params Parameter[] viewModelParameters)
        {
            var window = CreateWindow(name, viewModelParameters);
            if (window == null)
            {
                return;
            }

            openWindows[name] = window;
            try
            {
                window.ShowDialog();
            }
            finally
            {
                openWindows.Remove(name);
            }
        }

        /// <summary>
        /// The window registered under the name (an <see cref="IWindow"/>, owned by the host window, or a plain
        /// window), or a plain window showing a registered view that is no window, with the view's data context.
        /// </summary>
        private Window CreateWindow(string name, Parameter[] viewModelParameters)
        {
            var view = viewFactory.CreateViewWithViewModelParameters<object>(name, viewModelParameters);
            if (view is IWindow atlasWindow)
            {
                viewRegistry.SetHostWindowOn(atlasWindow);
            }

            return view as Window ?? (view is FrameworkElement element
                ? new Window { Title = name, Content = element, DataContext = element.DataContext, SizeToContent = SizeToContent.WidthAndHeight }
                : null);
        }
    }
}
