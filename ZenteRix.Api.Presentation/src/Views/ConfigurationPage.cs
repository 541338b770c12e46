namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// A page of the configuration dialog: where the dialog lists it and the name under which its view is registered.
    /// </summary>
    public sealed class ConfigurationPage
    {
        public ConfigurationPage(string category, string subCategory, string viewName)
        {
            Category = category;
            SubCategory = subCategory;
            ViewName = viewName;
        }

        public string Category { get; }

        public string SubCategory { get; }

        public string ViewName { get; }

        /// <summary>
        /// The page as the dialog lists it: its category, followed by its sub-category when it has one.
        /// </summary>
        public string Title => string.IsNullOrEmpty(SubCategory) ? Category : $"{Category} / {SubCategory}";
    }
}
