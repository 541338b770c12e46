using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid
{
    /// <summary>
    /// Gives a property grid an object's properties in the order of their <see cref="DisplayAttribute.Order"/>;
    /// properties without an order come after, by name. The grid's category comparer then groups them.
    /// </summary>
    public sealed class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var properties = TypeDescriptor.GetProperties(value, attributes);
            var orderedNames = properties.Cast<PropertyDescriptor>()
                .OrderBy(p => p.Attributes.OfType<DisplayAttribute>().FirstOrDefault()?.GetOrder() ?? int.MaxValue)
                .ThenBy(p => p.Name, StringComparer.Ordinal)
                .Select(p => p.Name)
                .ToArray();
            return properties.Sort(orderedNames);
        }
    }
}
