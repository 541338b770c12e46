using System;
using MELRONIX.DataPlatforms.Functions.Services.Virtuals;
using PRIDETIX.SqlRace.Enumerators;

namespace MELRONIX.DataPlatforms.Functions.Internal.Virtuals.Fdl.PostProcessing
{
    public static class LanguageTypeExtensions
    {
        /// <summary>
        /// Maps a session's language to the virtual function language; expression trees have no
        /// text language and are refused.
        /// </summary>
        public static FunctionLanguage ToMa(this LanguageType language)
        {
            switch (language)
            {
                case LanguageType.Sfdl:
                    return FunctionLanguage.Sfdl;
                case LanguageType.FdlSharp:
                    return FunctionLanguage.FdlSharp;
                case LanguageType.FdlSharpScript:
                    return FunctionLanguage.FdlSharpScript;
                case LanguageType.CSharp:
                    return FunctionLanguage.CSharp;
                default:
                    throw new ArgumentOutOfRangeException(nameof(language), language, null);
            }
        }
    }
}
