namespace ZenteRix.Plugins.ErrorFilterDisplay.Properties
{
    /// <summary>
    /// Strongly typed access to the strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan is null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("ZenteRix.Plugins.ErrorFilterDisplay.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ExportErrorFilterDialogFilter => ResourceManager.GetString("ExportErrorFilterDialogFilter", Culture);

        internal static string ImportErrorFilterDialogFilter => ResourceManager.GetString("ImportErrorFilterDialogFilter", Culture);

        internal static string SettingHeight => ResourceManager.GetString("SettingHeight", Culture);

        internal static string SettingWidth => ResourceManager.GetString("SettingWidth", Culture);

        internal static string SettingsCategoryErrorFilter => ResourceManager.GetString("SettingsCategoryErrorFilter", Culture);

        internal static string SettingsSubCategoryLayout => ResourceManager.GetString("SettingsSubCategoryLayout", Culture);

        internal static string Title => ResourceManager.GetString("Title", Culture);
    }
}
