using System;
using System.Collections.Concurrent;
using System.Windows;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.UserControls;
using ZenteRix.Platform.Presentation.Wpf.PrintOptions;
using ZenteRix.Platform.Presentation.Wpf.Properties;

namespace ZenteRix.Platform.Presentation.Wpf.Views
{
    /// <summary>
    /// <see cref="IViewRegistry"/>: views by name (a later registration under a name replaces the earlier one)
    /// and the host window, which owns the windows it is set on. The platform's own folder browser control and session details print option are
    /// registered from the start.
    /// </summary>
    public sealed class ViewRegistry : IViewRegistry
    {
        private readonly ConcurrentDictionary<string, IViewRegistration> registrations = new ConcurrentDictionary<string, IViewRegistration>();
        private IWindow hostWindow;

        public ViewRegistry()
        {
            RegisterView(PresentationResources.FolderBrowserControl, typeof(IFolderBrowserControl), typeof(IFolderBrowserControlViewModel));
            RegisterView(PresentationResources.PrintOptionSessionDetailsViewName, typeof(SessionDetailsPrintOptionView), typeof(SessionDetailsPrintOptionViewModel));
        }

        public void RegisterView(string name, Type viewInterface, Type viewModelInterface)
        {
            registrations[name] = new ViewRegistration(name, viewInterface, viewModelInterface);
        }

        public void RegisterDisplayPropertiesViewModel<TPropertiesViewModel>(string name)
        {
            registrations[name] = new ViewRegistration(name, null, typeof(TPropertiesViewModel));
        }

        public void RegisterParameterPropertiesViewModel<TPropertiesViewModel>(string name)
        {
            registrations[name] = new ViewRegistration(name, null, typeof(TPropertiesViewModel));
        }

        public IViewRegistration GetRegistration(string name)
        {
            return name != null && registrations.TryGetValue(name, out var registration) ? registration : null;
        }

        public void RegisterHostWindow(IWindow hostWindow)
        {
            this.hostWindow = hostWindow;
        }

        public void SetHostWindowOn(IWindow window)
        {
            if (window == null || hostWindow == null || ReferenceEquals(window, hostWindow))
            {
                return;
            }

            window.Owner = hostWindow as Window;
        }
    }
}
