using System.Globalization;

namespace ZenteRix.Api
{
    public static class Cultures
    {
        /// <summary>
        /// Makes the cultures of the starting thread the default of every thread the program creates
        /// later, so that numbers and dates read and print the same on all threads.
        /// </summary>
        public static void SetDefaultCultures()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture;
        }
    }
}
