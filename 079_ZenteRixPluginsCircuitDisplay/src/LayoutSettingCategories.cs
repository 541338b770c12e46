/*
 * Holds the string keys that name the circuit editor's layout settings: the window, its table
 * area, the sector and segment table columns and the show-other-layers check box. It can also list
 * the names of those key fields by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZenteRix.Plugins.CircuitDisplay
{
    public static class LayoutSettingCategories
    {
        public const string Window = "CircuitEditor";
        public const string TableArea = "CircuitEditor.TableArea";
        public const string SectorIsNameVisibleColumn = "CircuitEditor.Sectors.IsNameVisibleColumn";
        public const string SectorNameColumn = "CircuitEditor.Sectors.NameColumn";
        public const string SectorDistanceColumn = "CircuitEditor.Sectors.DistanceColumn";

        public const string SegmentIsNameVisibleColumn = "CircuitEditor.Segment.IsNameVisibleColumn";
        public const string SegmentNameColumn = "CircuitEditor.Segment.NameColumn";
        public const string SegmentDistanceColumn = "CircuitEditor.Segment.DistanceColumn";
        public const string SegmentTypeColumn = "CircuitEditor.Segment.TypeColumn";

        public const string ShowOtherLayersCheckBox = "CircuitEditor.ShowOtherLayers";

        /// <summary>
        /// Reads the names of the public static fields declared here.
        /// </summary>
        public static List<string> GetNames()
        {
            // GetFields with Static and Public also returns const fields, because they are static
            // literal fields. The list therefore holds field names such as SectorNameColumn, not
            // their string values, and reflection does not guarantee the order of the fields.
            return typeof (LayoutSettingCategories).GetFields(BindingFlags.Static | BindingFlags.Public).Select(p => p.Name).ToList();
        }
    }
}
