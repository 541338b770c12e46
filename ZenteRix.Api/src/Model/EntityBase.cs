using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// An item that keeps named values that plug-ins and mappings store with it.
    /// </summary>
    public abstract class EntityBase
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// The identity of the item this one belongs to (a display's page, a set's display, ...).
        /// </summary>
        public string ParentIdentity { get; set; }

        /// <summary>
        /// The named values, as the workbook serializer writes and reads them.
        /// </summary>
        public IDictionary<string, object> Values => values;

        /// <summary>
        /// The named values as properties, by name and current value.
        /// </summary>
        public IEnumerable<ModelProperty> Properties => values.Select(v => new ModelProperty(v.Key, v.Value)).ToList();

        /// <summary>
        /// Raised when <see cref="SetValue{T}"/> changes a value, with the value's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void SetValue<T>(string name, T value)
        {
            var changed = !values.TryGetValue(name, out var old) || !Equals(old, value);
            values[name] = value;
            if (changed)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Stores the value only: unlike a display's SetPropertyValue, no change is notified and the workbook is not
        /// marked changed (for values the user does not see).
        /// </summary>
        public void SetValueWithoutNotify<T>(string name, T value)
        {
            values[name] = value;
        }

        /// <summary>
        /// The property stored under the name; null when there is none.
        /// </summary>
        public ModelProperty GetProperty(string name)
        {
            return values.TryGetValue(name, out var value) ? new ModelProperty(name, value) : null;
        }

        /// <summary>
        /// The value stored under the name, converted to <typeparamref name="T"/>; the default when there is none.
        /// </summary>
        public T GetValue<T>(string name)
        {
            if (!values.TryGetValue(name, out var value) || value == null)
            {
                return default;
            }

            return value is T typed ? typed : (T)ConvertValue(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        /// <summary>
        /// A value as a saved workbook gives it back (an enum as its number, a colour or struct as text or as
        /// another type) in the type its property asks for.
        /// </summary>
        private static object ConvertValue(object value, Type type)
        {
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            if (type.IsEnum)
            {
                return value is string text ? Enum.Parse(type, text) : Enum.ToObject(type, value);
            }

            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(value, type, culture);
            }

            var converter = TypeDescriptor.GetConverter(type);
            return converter.CanConvertFrom(value.GetType())
                ? converter.ConvertFrom(null, culture, value)
                : TypeDescriptor.GetConverter(value).ConvertTo(null, culture, value, type);
        }

        /// <summary>
        /// The value stored under the name, or <paramref name="defaultValue"/> when there is none; when the default is an
        /// enum, the stored value (a number or text from a saved workbook) comes back as that enum.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue)
        {
            if (defaultValue is Enum && values.TryGetValue(name, out var stored) && stored != null)
            {
                return (T)ConvertValue(stored, defaultValue.GetType());
            }

            return values.ContainsKey(name) ? GetValue<T>(name) : defaultValue;
        }

        /// <summary>
        /// The value stored under the name, when there is one of type <typeparamref name="T"/> (or a number or text read back as it).
        /// </summary>
        public bool TryGetValue<T>(string name, out T value)
        {
            if (values.TryGetValue(name, out var stored) && (stored is T || stored is IConvertible))
            {
                // A number or text as a saved workbook gives it back, in the type asked for.
                value = GetValue<T>(name);
                return true;
            }

            value = default;
            return false;
        }

        public void RemoveValue(string name)
        {
            values.Remove(name);
        }

        protected void CopyValuesTo(EntityBase other)
        {
            foreach (var value in values)
            {
                other.values[value.Key] = value.Value;
            }
        }
    }
}
