using System;
using System.Collections.Generic;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// Base of the workbook model items: besides their properties, they keep named values that
    /// plug-ins and mappings store with them.
    /// </summary>
    public abstract class ModelBase
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetValue(string name, object value)
        {
            values[name] = value;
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

            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value stored under the name, or <paramref name="defaultValue"/> when there is none.
        /// </summary>
        public T GetValue<T>(string name, T defaultValue)
        {
            return values.ContainsKey(name) ? GetValue<T>(name) : defaultValue;
        }

        public void RemoveValue(string name)
        {
            values.Remove(name);
        }

        protected void CopyValuesTo(ModelBase other)
        {
            foreach (var value in values)
            {
                other.values[value.Key] = value.Value;
            }
        }
    }
}
