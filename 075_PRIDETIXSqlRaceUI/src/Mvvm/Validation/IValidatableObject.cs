namespace PRIDETIX.SqlRace.UI.Mvvm.Validation
{
    using System.Collections.Generic;

    /// <summary>
    /// IValidatableObject defines the interface that classes must implement to provide instance-specific validation logic.
    /// </summary>
    internal interface IValidatableObject
    {
        /// <summary>
        /// Validate the object instance.
        /// </summary>
        /// <param name="validationContext">Validation context.</param>
        /// <returns>A collection of validation results where each result represents a validation error.</returns>
        IEnumerable<ValidationResult> Validate(ValidationContext validationContext);
    }
}
