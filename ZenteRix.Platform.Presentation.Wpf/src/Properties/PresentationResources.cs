using System.Globalization;
using System.Resources;

namespace ZenteRix.Platform.Presentation.Wpf.Properties
{
    /// <summary>
    /// The presentation platform's shared strings (menu titles), read from PresentationResources.resx.
    /// </summary>
    public static class PresentationResources
    {
        private static ResourceManager resourceManager;

        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("ZenteRix.Platform.Presentation.Wpf.Properties.PresentationResources", typeof(PresentationResources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string MenuViewTitle => ResourceManager.GetString("MenuViewTitle", Culture);

        public static string MenuPageGroupsTitle => ResourceManager.GetString("MenuPageGroupsTitle", Culture);

        public static string MenuSeparator => ResourceManager.GetString("MenuSeparator", Culture);

        public static string FunctionsFolderPathSetting => ResourceManager.GetString("FunctionsFolderPathSetting", Culture);

        public static string ConstantsFolderPathSetting => ResourceManager.GetString("ConstantsFolderPathSetting", Culture);
    }
}
