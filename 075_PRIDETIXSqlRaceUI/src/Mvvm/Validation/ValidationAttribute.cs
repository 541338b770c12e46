using System;

namespace PRIDETIX.SqlRace.UI.Mvvm.Validation
{
    /// <summary>
    /// Base of the property validation attributes that the dialog view models carry.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    internal abstract class ValidationAttribute : Attribute
    {
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Null when the value passes, else an error for the context's member.
        /// </summary>
        public ValidationResult GetValidationResult(object value, ValidationContext validationContext)
        {
            return IsValid(value, validationContext)
                       ? null
                       : new ValidationResult(ErrorMessage, new[] { validationContext.MemberName });
        }

        protected abstract bool IsValid(object value, ValidationContext validationContext);
    }
}
