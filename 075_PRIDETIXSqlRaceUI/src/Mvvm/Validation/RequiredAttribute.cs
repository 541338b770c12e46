namespace PRIDETIX.SqlRace.UI.Mvvm.Validation
{
    /// <summary>
    /// The value must be set; a string must also hold more than white space unless
    /// AllowEmptyStrings is set.
    /// </summary>
    internal class RequiredAttribute : ValidationAttribute
    {
        public bool AllowEmptyStrings { get; set; }

        protected override bool IsValid(object value, ValidationContext validationContext)
        {
            if (value == null)
            {
                return false;
            }

            return AllowEmptyStrings || !(value is string text) || text.Trim().Length != 0;
        }
    }
}
