namespace ZenteRix.Plugins.EventFilterDisplay.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("ZenteRix.Plugins.EventFilterDisplay.Properties.Resources", typeof(Resources).Assembly);
                }

                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ExportEventFilterDialogFilter => ResourceManager.GetString("ExportEventFilterDialogFilter", Culture);

        internal static string ImportEventFilterDialogFilter => ResourceManager.GetString("ImportEventFilterDialogFilter", Culture);

        internal static string SettingHeight => ResourceManager.GetString("SettingHeight", Culture);

        internal static string SettingWidth => ResourceManager.GetString("SettingWidth", Culture);

        internal static string SettingsCategoryEventFilter => ResourceManager.GetString("SettingsCategoryEventFilter", Culture);

        internal static string SettingsSubCategoryLayout => ResourceManager.GetString("SettingsSubCategoryLayout", Culture);

        internal static string Title => ResourceManager.GetString("Title", Culture);
    }
}
