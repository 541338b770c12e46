using System;

namespace PRIDETIX.SqlRace.UI.Mvvm.Validation
{
    /// <summary>
    /// The value is required (as RequiredAttribute checks it) only while the named property of
    /// the same object holds the given value.
    /// </summary>
    internal class RequiredIfAttribute : RequiredAttribute
    {
        public RequiredIfAttribute(string propertyName, object desiredValue)
        {
            PropertyName = propertyName;
            DesiredValue = desiredValue;
        }

        public string PropertyName { get; }

        public object DesiredValue { get; }

        protected override bool IsValid(object value, ValidationContext validationContext)
        {
            var instance = validationContext.ObjectInstance;
            var property = instance.GetType().GetProperty(PropertyName)
                           ?? throw new InvalidOperationException("Unknown property " + PropertyName);

            if (!Equals(property.GetValue(instance), DesiredValue))
            {
                return true;
            }

            return base.IsValid(value, validationContext);
        }
    }
}
