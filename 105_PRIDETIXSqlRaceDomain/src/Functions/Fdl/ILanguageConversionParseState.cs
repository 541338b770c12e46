/*
 * Adds Append(string) and AppendLine() text output to the IParseState event contract.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Fdl;

internal interface ILanguageConversionParseState : IParseState
{
    void Append(string value);

    void AppendLine();
}
