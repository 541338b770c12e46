namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// The plug-ins' pages of the program's configuration dialog.
    /// </summary>
    public interface IConfigurationViewRegister
    {
        void RegisterPlugin<TView, TViewModel>(string description);

        /// <summary>
        /// A page under the category and sub-category of the configuration dialog.
        /// </summary>
        void Register<TView, TViewModel>(string category, string subCategory);

        /// <summary>
        /// The registered pages by category, in the order registered within a category.
        /// </summary>
        System.Collections.Generic.IReadOnlyList<ConfigurationPage> GetPages();
    }
}
