using System.Globalization;
using System.Resources;

namespace ZenteRix.Platform.Presentation.Wpf.Properties
{
    /// <summary>
    /// The presentation platform's shared strings (menu titles), read from PresentationResources.resx.
    /// </summary>
    public static class PresentationResources
    {
        /// <summary>
        /// The ??= is not locked, so concurrent first reads can each build a manager, and the last
        /// one stored is kept.
        /// </summary>
        private static ResourceManager resourceManager;

        /// <summary>
        /// The base name must equal the embedded resource's full name. Renaming the namespace or
        /// the resx without changing it makes every lookup throw MissingManifestResourceException.
        /// </summary>
        public static ResourceManager ResourceManager =>
            resourceManager ??= new ResourceManager("ZenteRix.Platform.Presentation.Wpf.Properties.PresentationResources", typeof(PresentationResources).Assembly);

        /// <summary>
        /// Null means each lookup uses the current UI culture. Setting it affects every later read,
        /// since nothing is cached.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Each property looks the string up on every read. A key missing from the resx gives null,
        /// not an exception.
        /// </summary>
        public static string MenuViewTitle => ResourceManager.GetString("MenuViewTitle", Culture);

        public static string MenuPageGroupsTitle => ResourceManager.GetString("MenuPageGroupsTitle", Culture);

        public static string MenuSeparator => ResourceManager.GetString("MenuSeparator", Culture);

        public static string MenuFile => ResourceManager.GetString("MenuFile", Culture);

        public static string MenuFileNew => ResourceManager.GetString("MenuFileNew", Culture);

        public static string MenuFileNewDisplay => ResourceManager.GetString("MenuFileNewDisplay", Culture);

        public static string FunctionsFolderPathSetting => ResourceManager.GetString("FunctionsFolderPathSetting", Culture);

        public static string ConstantsFolderPathSetting => ResourceManager.GetString("ConstantsFolderPathSetting", Culture);

        public static string PropertyCategoryGeneral => ResourceManager.GetString("PropertyCategoryGeneral", Culture);

        public static string PropertyCategoryTrace => ResourceManager.GetString("PropertyCategoryTrace", Culture);

        public static string PropertyCategoryLimits => ResourceManager.GetString("PropertyCategoryLimits", Culture);

        public static string PropertyCategoryPostProcessing => ResourceManager.GetString("PropertyCategoryPostProcessing", Culture);

        public static string PropertyCategoryDetails => ResourceManager.GetString("PropertyCategoryDetails", Culture);

        public static string PropertyNameFormatString => ResourceManager.GetString("PropertyNameFormatString", Culture);

        public static string PropertyDescriptionFormatString => ResourceManager.GetString("PropertyDescriptionFormatString", Culture);

        public static string PropertyNameDisplayMaximum => ResourceManager.GetString("PropertyNameDisplayMaximum", Culture);

        public static string PropertyDescriptionDisplayMaximum => ResourceManager.GetString("PropertyDescriptionDisplayMaximum", Culture);

        public static string PropertyNameDisplayMinimum => ResourceManager.GetString("PropertyNameDisplayMinimum", Culture);

        public static string PropertyDescriptionDisplayMinimum => ResourceManager.GetString("PropertyDescriptionDisplayMinimum", Culture);

        public static string PropertyNameCriticalMaximum => ResourceManager.GetString("PropertyNameCriticalMaximum", Culture);

        public static string PropertyDescriptionCriticalMaximum => ResourceManager.GetString("PropertyDescriptionCriticalMaximum", Culture);

        public static string PropertyNameCriticalMinimum => ResourceManager.GetString("PropertyNameCriticalMinimum", Culture);

        public static string PropertyDescriptionCriticalMinimum => ResourceManager.GetString("PropertyDescriptionCriticalMinimum", Culture);

        public static string PropertyNameWarningMaximum => ResourceManager.GetString("PropertyNameWarningMaximum", Culture);

        public static string PropertyDescriptionWarningMaximum => ResourceManager.GetString("PropertyDescriptionWarningMaximum", Culture);

        public static string PropertyNameWarningMinimum => ResourceManager.GetString("PropertyNameWarningMinimum", Culture);

        public static string PropertyDescriptionWarningMinimum => ResourceManager.GetString("PropertyDescriptionWarningMinimum", Culture);

        public static string PropertyCategoryAppearance => ResourceManager.GetString("PropertyCategoryAppearance", Culture);

        public static string DefaultSessionIdentifierFormat => ResourceManager.GetString("DefaultSessionIdentifierFormat", Culture);

        public static string ConfigurationFolders => ResourceManager.GetString("ConfigurationFolders", Culture);

        public static string PrintingCategoryName => ResourceManager.GetString("PrintingCategoryName", Culture);

        public static string PrintOptionSessionDetailsViewName => ResourceManager.GetString("PrintOptionSessionDetailsViewName", Culture);

        public static string PrintOptionSessionDetailsHeader => ResourceManager.GetString("PrintOptionSessionDetailsHeader", Culture);

        public static string PropertyNameIsHidden => ResourceManager.GetString("PropertyNameIsHidden", Culture);

        public static string PropertyDescriptionIsHidden => ResourceManager.GetString("PropertyDescriptionIsHidden", Culture);

        public static string PropertyNameShowCriticalLimits => ResourceManager.GetString("PropertyNameShowCriticalLimits", Culture);

        public static string PropertyDescriptionShowCriticalLimits => ResourceManager.GetString("PropertyDescriptionShowCriticalLimits", Culture);

        public static string PropertyNameShowWarningLimits => ResourceManager.GetString("PropertyNameShowWarningLimits", Culture);

        public static string PropertyDescriptionShowWarningLimits => ResourceManager.GetString("PropertyDescriptionShowWarningLimits", Culture);

        public static string FolderBrowserControl => ResourceManager.GetString("FolderBrowserControl", Culture);

        public static string RemoveSelectedIndexedFolderText => ResourceManager.GetString("RemoveSelectedIndexedFolderText", Culture);

        public static string PropertyNameShowUnits => ResourceManager.GetString("PropertyNameShowUnits", Culture);

        public static string PropertyDescriptionShowUnits => ResourceManager.GetString("PropertyDescriptionShowUnits", Culture);
    }
}
