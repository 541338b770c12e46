/*
 * Five language kinds valued 0 to 4; Sfdl is the zero default.
 */
namespace PRIDETIX.SqlRace.Enumerators;

public enum LanguageType
{
    Sfdl,
    FdlSharp,
    FdlSharpScript,
    CSharp,
    ExpressionTree
}
