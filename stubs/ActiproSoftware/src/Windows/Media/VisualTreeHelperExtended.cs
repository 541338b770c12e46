// Stand-in for ActiproSoftware.Windows.Media.VisualTreeHelperExtended (Actipro Shared library), with the members the plug-ins call.
using System;
using System.Windows;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Media
{
    public static class VisualTreeHelperExtended
    {
        /// <summary>
        /// The nearest ancestor of the element in the visual tree (the logical tree where it has no visual parent) that
        /// is of the type; null when there is none.
        /// </summary>
        public static DependencyObject GetAncestor(DependencyObject element, Type ancestorType)
        {
            var parent = GetParent(element);
            while (parent != null && !ancestorType.IsInstanceOfType(parent))
            {
                parent = GetParent(parent);
            }

            return parent;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            }

            return LogicalTreeHelper.GetParent(element);
        }
    }
}
