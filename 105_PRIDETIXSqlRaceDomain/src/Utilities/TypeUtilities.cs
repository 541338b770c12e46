namespace PRIDETIX.SqlRace.Domain.Utilities
{
    internal static class TypeUtilities
    {
        //Interns a C# string into a constant ref parameter
        public static void SafeInternSet(ref string param, string value)
        {
            // A null value is stored as null because string.Intern cannot take null.
            param = (value == null) ? null : string.Intern(value);
        }
    }
}
