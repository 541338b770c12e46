/*
 * Names the layout setting categories used for the session browser and recorder editor windows,
 * and lists the names of those categories by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZenteRix.Plugins.SessionBrowser
{
    public static class LayoutSettingCategories
    {
        #region Fields

        public static string Window = "SessionBrowser";
        public static string RecordersExtended = "SessionBrowser.RecordersExtended";
        public static string DataSourceColumnWidth = "SessionBrowser.DataSourceColumnWidth";
        public static string SessionDetailsColumnWidth = "SessionBrowser.SessionDetailsColumnWidth";
        public static string SetsRowHeight = "SessionBrowser.SetsRowHeight";
        public static string RecorderWindow = "RecorderEditor";

        #endregion

        /// <summary>
        /// Reads the names of the public static fields declared here.
        /// </summary>
        public static List<string> GetNames()
        {
            // Returns the field names, not their values: "Window", for example, rather than
            // "SessionBrowser". Adding a public static field adds its name here.
            return typeof(LayoutSettingCategories).GetFields(BindingFlags.Static | BindingFlags.Public).Select(p => p.Name).ToList();
        }
    }
}
