/*
 * Declares validation of key and connection-string arrays, with one overload also taking versions.
 */
namespace ZenteRix.Automation.Server.Internal.Services
{
    interface IInputValidationServiceForSqlRaceSessions
    {
        void Validate(string[] keys, string[] connectionStrings);

        void Validate(string[] keys, string[] connectionStrings, long[] versions);
    }
}
