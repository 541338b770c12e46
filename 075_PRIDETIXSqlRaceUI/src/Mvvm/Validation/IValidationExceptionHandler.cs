namespace PRIDETIX.SqlRace.UI.Mvvm.Validation
{
    /// <summary>
    /// Implement this in your viewmodel to receive notifications of changes in the validation state of a property.
    /// </summary>
    internal interface IValidationExceptionHandler
    {
        /// <summary>
        /// Notify the viewmodel that the count of validation exceptions has changed, either because a new one has occured, or because one has been resolved.
        /// </summary>
        /// <param name="count">Count of validation exceptions. Zero indicates all validation errors have been resolved.</param>
        void ValidationExceptionsChanged(int count);
    }
}
