using System;
using System.Collections.Generic;
using ZenteRix.Api.Presentation.Views;

namespace ZenteRix.Platform.Presentation.Wpf.Views
{
    /// <summary>
    /// <see cref="IConfigurationViewRegister"/>: the configuration pages that the plug-ins offer, each a view and
    /// its view model, kept in the order registered under their category and sub-category (a plug-in's own page
    /// under its description).
    /// </summary>
    public sealed class ConfigurationViewRegister : IConfigurationViewRegister
    {
        private readonly object gate = new object();
        private readonly List<(string Category, string SubCategory, Type View, Type ViewModel)> pages = new List<(string, string, Type, Type)>();

        public void RegisterPlugin<TView, TViewModel>(string description)
        {
            Add(description, string.Empty, typeof(TView), typeof(TViewModel));
        }

        public void Register<TView, TViewModel>(string category, string subCategory)
        {
            Add(category, subCategory, typeof(TView), typeof(TViewModel));
        }

        private void Add(string category, string subCategory, Type view, Type viewModel)
        {
            lock (gate)
            {
                // A page registered again under the same place replaces the earlier one.
                pages.RemoveAll(page => page.Category == category && page.SubCategory == subCategory);
                pages.Add((category, subCategory, view, viewModel));
            }
        }
    }
}
