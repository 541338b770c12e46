using System.Globalization;
using System.Resources;

namespace ZenteRix.Plugins.ConfigurationManagement.Properties
{
    /// <summary>
    /// The plug-in's strings (menu names, the window's view name, the file filter), read from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("ZenteRix.Plugins.ConfigurationManagement.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string ImportExportMenuName => ResourceManager.GetString("ImportExportMenuName", Culture);

        public static string ImportExportWindow => ResourceManager.GetString("ImportExportWindow", Culture);

        public static string ImportFileFilter => ResourceManager.GetString("ImportFileFilter", Culture);

        public static string MenuItemTools => ResourceManager.GetString("MenuItemTools", Culture);
    }
}
