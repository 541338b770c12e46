/*
 * Numeric codes for function validation errors; FunctionPathAlreadyExists is code 1.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    public static class FunctionValidationErrors
    {
        public const uint FunctionPathAlreadyExists = 1;
    }
    
}
