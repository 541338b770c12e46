using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Host.ViewModels
{
    /// <summary>
    /// The options window: the configuration pages that the plug-ins registered, listed by category. A page's view is
    /// made when the page is first shown, and its view model then reads its settings; saving writes every page's
    /// settings (the pages write them when the settings are saved). The pages' view models are disposed with the window.
    /// </summary>
    internal sealed class OptionsWindowViewModel : DisposableBindableBase
    {
        private readonly IViewFactory viewFactory;
        private readonly Dictionary<ConfigurationPage, object> views = new Dictionary<ConfigurationPage, object>();
        private ConfigurationPage selectedPage;
        private object selectedView;

        public OptionsWindowViewModel(IConfigurationViewRegister configurationViewRegister, IViewFactory viewFactory, IConfigurationService configurationService)
        {
            this.viewFactory = viewFactory;
            Pages = configurationViewRegister.GetPages();
            SaveCommand = new DelegateCommand(configurationService.SaveChanges);
            SelectedPage = Pages.FirstOrDefault();
        }

        public IReadOnlyList<ConfigurationPage> Pages { get; }

        public ICommand SaveCommand { get; }

        public ConfigurationPage SelectedPage
        {
            get => selectedPage;
            set
            {
                if (SetProperty(ref selectedPage, value))
                {
                    SelectedView = value == null ? null : GetView(value);
                }
            }
        }

        public object SelectedView
        {
            get => selectedView;
            private set => SetProperty(ref selectedView, value);
        }

        protected override void OnDisposeManagedResources()
        {
            foreach (var view in views.Values)
            {
                ((view as FrameworkElement)?.DataContext as IDisposable)?.Dispose();
            }
        }

        private object GetView(ConfigurationPage page)
        {
            if (!views.TryGetValue(page, out var view))
            {
                view = viewFactory.CreateView<object>(page.ViewName);
                ((view as FrameworkElement)?.DataContext as ConfigurationViewModelBase)?.Initialise();
                views[page] = view;
            }

            return view;
        }
    }
}
