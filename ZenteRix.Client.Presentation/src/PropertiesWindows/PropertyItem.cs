using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenteRix.Client.Presentation.PropertiesWindows
{
    /// <summary>
    /// One browsable property of the objects shown in a properties window, edited as text: it shows the first object's
    /// value and writes a new value to every object.
    /// </summary>
    public sealed class PropertyItem
    {
        private readonly PropertyDescriptor descriptor;
        private readonly IReadOnlyList<object> targets;

        private PropertyItem(PropertyDescriptor descriptor, IReadOnlyList<object> targets)
        {
            this.descriptor = descriptor;
            this.targets = targets;
        }

        public string Category => descriptor.Category;

        public string Name => descriptor.DisplayName;

        public bool IsReadOnly => descriptor.IsReadOnly || !descriptor.Converter.CanConvertFrom(typeof(string));

        public string Value
        {
            get => descriptor.Converter.ConvertToString(descriptor.GetValue(targets[0]));
            set
            {
                var converted = descriptor.Converter.ConvertFromString(value);
                foreach (var target in targets)
                {
                    descriptor.SetValue(target, converted);
                }
            }
        }

        /// <summary>
        /// The browsable properties of the first object, by category; none when there are no objects.
        /// </summary>
        public static IReadOnlyList<PropertyItem> Create(IReadOnlyList<object> targets)
        {
            if (targets.Count == 0)
            {
                return new List<PropertyItem>();
            }

            return TypeDescriptor.GetProperties(targets[0])
                                 .Cast<PropertyDescriptor>()
                                 .Where(p => p.IsBrowsable)
                                 .OrderBy(p => p.Category)
                                 .Select(p => new PropertyItem(p, targets))
                                 .ToList();
        }
    }
}
