/*
 * Holds one configuration value together with its default, optional limits, unit, source and
 * category path. Create builds a setting through Initialise, which records the default and sets
 * availability from the source, and then attaches any limits. Update(string) parses text according
 * to the runtime type of the current Value, validates it, stores it and reports whether it
 * changed. The overload that also takes a source changes Source or marks a developer setting
 * available. Reset and IsDefault work against the default captured at creation, and Clone gives
 * the copy its own category list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace PRIDETIX.OCS.Settings
{
    [Serializable]
    public class Setting : ICloneable
    {
        /// <summary>
        /// An IP address setting accepts this word in place of a real address, and Update falls
        /// back to it for addresses that are not on this machine.
        /// </summary>
        internal const string IPAddressAny = "Any";
        private object defaultValue = null;
        private object minimumValue = null;
        private object maximumValue = null;

        internal Setting() { }

        public enum SettingUnit
        {
            Milliseconds,
            Seconds,
            Minutes,
            Hours,
            Bytes,
            KB,
            MB,
            TrueFalse,
            Value,
            CommaSeperated,
            Numeric,
            SingleFilePath,
            MultipleFilePath,
            SingleFolderPath,
            MultipleFolderPath,
            IPAddress,
            Select
        }

        /// <summary>
        /// The runtime type of Value, fixed by Create, decides how Update parses text and how Equal
        /// compares. Value must not be null, because every branch starts from Value.GetType().
        /// </summary>
        public object Value { get; private set; } = null;
        public string Identifier { get; private set; } = null;
        public SettingUnit Unit { get; private set; }

        internal bool Available { get; private set; }
        internal Manager.SettingSource Source { get; private set; }
        internal string Description { get; private set; }
        internal List<string> Category { get; private set; }
        internal string TreeNodeKey { get; private set; }

        internal PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS.ApplicationIdentifier ApplicationIdentifier { get; private set; }

        public object Clone()
        {
            Setting clone = (Setting)this.MemberwiseClone();
            // MemberwiseClone shares reference fields, so Category is copied into a new list;
            // changing the clone's categories then leaves the original's untouched.
            clone.Category = Category?.ToList<string>();
            return clone;
        }

        internal static Setting Create<T>(string identifier, T value, T minimumValue, T maximumValue, string descrtiption, SettingUnit unit, PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS.ApplicationIdentifier applicationIdentifier, Manager.SettingSource settingSource, params string[] category)
        {
            Setting setting = new();
            setting.Initialise(identifier, value, descrtiption, unit, applicationIdentifier, settingSource, category);
            // The limits are set after Initialise because Initialise resets them to null; setting
            // them first would lose them.
            setting.minimumValue = minimumValue;
            setting.maximumValue = maximumValue;
            return setting;
        }

        internal static Setting Create<T>(string identifier, T value, string descrtiption, SettingUnit unit, PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS.ApplicationIdentifier applicationIdentifier, Manager.SettingSource settingSource, params string[] category)
        {
            Setting setting = new();
            setting.Initialise(identifier, value, descrtiption, unit, applicationIdentifier, settingSource, category);
            return setting;
        }

        internal bool Update(string value, Manager.SettingSource settingSource)
        {
            // The value is parsed first, so a failed parse throws before the source or
            // availability changes. A Developer setting keeps its source and becomes Available,
            // which makes Enabled return true. Any other setting takes the new source.
            bool updated = Update(value);
            if (Source != Manager.SettingSource.Developer)
            {
                Source = settingSource;
                return updated;
            }
            Available = true;
            return updated;
        }

        internal void Reset()
        {
            Value = defaultValue;
        }

        /// <summary>
        /// Returns true only when the parsed value differs from the current one. Text that fails to
        /// parse, or an int or float outside the limits, throws ValidateSettingException.
        /// </summary>
        internal bool Update(string value)
        {
            bool changed = false;
            // Types other than int, float, bool, enum and string match no branch, so the value
            // stays as it is and false is returned.
            if (Value.GetType() == typeof(int))
            {
                if (int.TryParse(value, out int intValue))
                {
                    // Limits apply only when both are set, and they must be boxed ints, as
                    // Create<int> makes them. With limits 1 and 10, "0" throws and "10" is
                    // accepted.
                    if (minimumValue != null && maximumValue != null)
                    {
                        if (intValue < (int)minimumValue || intValue > (int)maximumValue)
                        {
                            throw new ValidateSettingException(String.Format("The value of {0} must be between {1} and {2}", Identifier, minimumValue.ToString(), maximumValue.ToString()));
                        }
                    }
                    // The change is measured before assignment because Equal compares against the
                    // old Value.
                    changed = !Equal(Value, intValue);
                    Value = intValue;
                }
                else
                {
                    throw new ValidateSettingException("The value is an invalid integer");
                }
            }
            else if (Value.GetType() == typeof(float))
            {
                // As for int, with the limits created as float.
                if (float.TryParse(value, out float floatValue))
                {
                    if (minimumValue != null && maximumValue != null)
                    {
                        if (floatValue < (float)minimumValue || floatValue > (float)maximumValue)
                        {
                            throw new ValidateSettingException(String.Format("The value of {0} must be between {1} and {2}", Identifier, minimumValue.ToString(), maximumValue.ToString()));
                        }
                    }
                    changed = !Equal(Value, floatValue);
                    Value = floatValue;
                }
                else
                {
                    throw new ValidateSettingException("The value is an invalid number");
                }
            }
            else if (Value.GetType() == typeof(bool))
            {
                if (bool.TryParse(value, out bool boolValue))
                {
                    changed = !Equal(Value, boolValue);
                    Value = boolValue;
                }
                else
                {
                    throw new ValidateSettingException("The value is an invalid boolean");
                }
            }
            else if (Value.GetType().IsEnum)
            {
                try
                {
                    // Enum.Parse takes a member name or a numeric string. Any failure it raises is
                    // turned into ValidateSettingException.
                    object enumValue = Enum.Parse(Value.GetType(), value);
                    changed = !Equal(Value, enumValue);
                    Value = enumValue;
                }
                catch (Exception)
                {
                    throw new ValidateSettingException("The value is an invalid enumerated value");
                }
            }
            else if (Value.GetType() == typeof(string))
            {
                // Text is rejected before Value changes unless it is "Any" or parses as an IP
                // address.
                if (Unit == SettingUnit.IPAddress && value != IPAddressAny && !System.Net.IPAddress.TryParse(value, out _))
                {
                    throw new ValidateSettingException("The value is an invalid IP address");
                }
                changed = !Equal(Value, value);
                Value = value;
                if (Unit == SettingUnit.IPAddress)
                {
                    if ((string)Value != IPAddressAny)
                    {
                        // Dns.GetHostAddresses with an empty string lists this host's addresses,
                        // and a stored address that is not among them is replaced with "Any". The
                        // changed flag was computed earlier from the typed text. If the old value
                        // was "Any" and an address missing from this host is typed, true is
                        // returned although Value ends up as "Any" again.
                        if (!System.Net.Dns.GetHostAddresses(string.Empty).ToList<System.Net.IPAddress>().Contains(System.Net.IPAddress.Parse((string)Value)))
                        {
                            Value = IPAddressAny;
                        }
                    }
                }
            }
            return changed;
        }

        internal bool IsDefault()
        {
            return Equal(Value, defaultValue);
        }

        /// <summary>
        /// Local settings are always editable. Developer settings are editable only after an
        /// update has made them Available. Global settings are not editable here.
        /// </summary>
        internal bool Enabled()
        {
            return Source == Manager.SettingSource.Local || (Source == Manager.SettingSource.Developer && Available);
        }

        private bool Equal(object value1, object value2)
        {
            // The branch is chosen from the type of the current Value, not from the arguments. A
            // type with no branch returns false.
            if (Value.GetType() == typeof(int))
            {
                return (int)value1 == (int)value2;
            }
            else if (Value.GetType() == typeof(bool))
            {
                return (bool)value1 == (bool)value2;
            }
            else if (Value.GetType().IsEnum)
            {
                // Enums are compared by unboxing to int, which relies on the enum having an int
                // underlying type.
                return (int)value1 == (int)value2;
            }
            else if (Value.GetType() == typeof(string))
            {
                return (string)value1 == (string)value2;
            }
            return false;
        }

        /// <summary>
        /// The starting value is also kept as the default that Reset and IsDefault use. A source
        /// outside Local, Global and Developer throws ArgumentException.
        /// </summary>
        private void Initialise<T>(string identifier, T value, string descrtiption, SettingUnit unit, PRIDETIX_OCS_ATLASCORE_INTEROP_ENUMERATORS.ApplicationIdentifier applicationIdentifier, Manager.SettingSource settingSource, params string[] category)
        {
            Identifier = identifier;
            Value = value;
            minimumValue = null;
            maximumValue = null;
            Source = settingSource;
            // Local and Global settings start available. Developer settings stay unavailable until
            // Update(value, source) is called, so Enabled returns false for them until then.
            switch (Source)
            {
                case Manager.SettingSource.Local:
                case Manager.SettingSource.Global:
                    Available = true;
                    break;
                case Manager.SettingSource.Developer:
                    Available = false;
                    break;
                default:
                    throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Unexpected state: {0}", Source.ToString()));
            }
            defaultValue = value;
            Description = descrtiption;
            Unit = unit;
            ApplicationIdentifier = applicationIdentifier;
            Category = category.ToList<string>();
            // The category names are joined with no separator: "Network" and "Ports" give
            // "NetworkPorts". "Net" and "workPorts" would give the same key.
            StringBuilder sb = new StringBuilder();
            foreach (string str in category)
            {
                sb.Append(str);
            }
            TreeNodeKey = sb.ToString();
        }

        /// <summary>
        /// Update raises this for text that fails to parse or falls outside the limits. Its message
        /// names the problem, and for a range failure also the setting and its bounds.
        /// </summary>
        internal class ValidateSettingException : Exception
        {
            public ValidateSettingException(string message) : base(message)
            {
            }
        }
    }
}
