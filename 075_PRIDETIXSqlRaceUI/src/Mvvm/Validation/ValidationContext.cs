namespace PRIDETIX.SqlRace.UI.Mvvm.Validation
{
    /// <summary>
    /// The object being validated and, for a property check, the name of the property.
    /// </summary>
    internal sealed class ValidationContext
    {
        public ValidationContext(object objectInstance, string memberName = null)
        {
            ObjectInstance = objectInstance;
            MemberName = memberName;
        }

        public object ObjectInstance { get; }

        public string MemberName { get; }
    }
}
