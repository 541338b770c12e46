using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Client.Presentation.PropertiesWindows
{
    /// <summary>
    /// One browsable property of the objects shown in a properties window, edited as text or, where the first object is an
    /// <see cref="IDynamicPropertyStateProvider"/> offering standard values, chosen from them: it shows the first object's
    /// value, follows that provider's read-only and visible answers, and writes a new value to every object.
    /// </summary>
    public sealed class PropertyItem : INotifyPropertyChanged
    {
        private readonly PropertyDescriptor descriptor;
        private readonly IReadOnlyList<object> targets;
        private readonly IDynamicPropertyStateProvider provider;

        private PropertyItem(PropertyDescriptor descriptor, IReadOnlyList<object> targets)
        {
            this.descriptor = descriptor;
            this.targets = targets;
            provider = targets[0] as IDynamicPropertyStateProvider;
            // A change of the property (or of every property) is read again, with its state.
            if (targets[0] is INotifyPropertyChanged source)
            {
                PropertyChangedEventManager.AddHandler(source, (s, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty)), descriptor.Name);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Category => descriptor.Category;

        public string Name => descriptor.DisplayName;

        public bool IsReadOnly => descriptor.IsReadOnly || provider?.GetPropertyReadOnly(descriptor.Name) == true ||
                                  (!HasStandardValues && !descriptor.Converter.CanConvertFrom(typeof(string)));

        public bool IsVisible => provider?.GetPropertyVisible(descriptor.Name) ?? true;

        public bool HasStandardValues => provider?.GetPropertyHasStandardValues(descriptor.Name) == true;

        /// <summary>
        /// The provider's standard values as values of the property, each with its text. A standard value of the
        /// property's type is the value itself; any other (a circuit for a circuit file, a dash for a dash name) gives
        /// the member of it that the property is named after (a circuit's File, a dash's DisplayName), else its text.
        /// </summary>
        public IReadOnlyList<KeyValuePair<string, object>> StandardValues =>
            (provider?.GetPropertyStandardValues(descriptor.Name) ?? new object[0]).Cast<object>().Select(standardValue =>
            {
                if (standardValue == null || descriptor.PropertyType.IsInstanceOfType(standardValue))
                {
                    return new KeyValuePair<string, object>(descriptor.Converter.ConvertToString(standardValue), standardValue);
                }

                var member = TypeDescriptor.GetProperties(standardValue).Cast<PropertyDescriptor>()
                                           .Where(p => descriptor.Name.EndsWith(p.Name) && descriptor.PropertyType.IsAssignableFrom(p.PropertyType))
                                           .OrderByDescending(p => p.Name.Length).FirstOrDefault();
                var value = member != null ? member.GetValue(standardValue) : standardValue.ToString();
                // Its text is its own where its type gives one (a circuit's display name), else the value's.
                var ownText = standardValue.GetType().GetMethod(nameof(ToString), System.Type.EmptyTypes)?.DeclaringType != typeof(object);
                return new KeyValuePair<string, object>(ownText ? standardValue.ToString() : value?.ToString(), value);
            }).ToList();

        /// <summary>
        /// The value as one of <see cref="StandardValues"/>; a cleared choice (the list changing under it) writes nothing.
        /// </summary>
        public object StandardValue
        {
            get => descriptor.GetValue(targets[0]);
            set
            {
                if (value != null)
                {
                    SetValue(value);
                }
            }
        }

        public string Value
        {
            get => descriptor.Converter.ConvertToString(descriptor.GetValue(targets[0]));
            set => SetValue(descriptor.Converter.ConvertFromString(value));
        }

        private void SetValue(object value)
        {
            foreach (var target in targets)
            {
                descriptor.SetValue(target, value);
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
