/*
 * Single-step setup of built-in processors, taking no arguments and returning nothing.
 */
namespace PRIDETIX.SqlRace.Domain.Functions
{
    internal interface IBuiltInProcessorsInitializer
    {
        void Initialize();
    }
}
