using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Platform.Presentation.Wpf.Views
{
    /// <summary>
    /// <see cref="IConfigurationViewRegister"/>: the configuration pages that the plug-ins offer, each a view and
    /// its view model, kept in the order registered under their category and sub-category (a plug-in's own page
    /// under its description). Each page's view is registered with the view registry, so that the options window
    /// makes it through the view factory.
    /// </summary>
    public sealed class ConfigurationViewRegister : IConfigurationViewRegister
    {
        private readonly object gate = new object();
        private readonly List<ConfigurationPage> pages = new List<ConfigurationPage>();
        private readonly IViewRegistry viewRegistry;

        public ConfigurationViewRegister(IViewRegistry viewRegistry)
        {
            this.viewRegistry = viewRegistry;
        }

        public void RegisterPlugin<TView, TViewModel>(string description)
        {
            Add(description, string.Empty, typeof(TView), typeof(TViewModel));
        }

        public void Register<TView, TViewModel>(string category, string subCategory)
        {
            Add(category, subCategory, typeof(TView), typeof(TViewModel));
        }

        public IReadOnlyList<ConfigurationPage> GetPages()
        {
            lock (gate)
            {
                return pages.OrderBy(page => page.Category, StringComparer.CurrentCulture).ToList();
            }
        }

        private void Add(string category, string subCategory, Type view, Type viewModel)
        {
            var viewName = $"Configuration/{category}/{subCategory}";
            viewRegistry.RegisterView(viewName, view, viewModel);
            lock (gate)
            {
                // A page registered again under the same place replaces the earlier one.
                pages.RemoveAll(page => page.Category == category && page.SubCategory == subCategory);
                pages.Add(new ConfigurationPage(category, subCategory, viewName));
            }
        }
    }
}
