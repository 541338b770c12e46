/*
 * Expands #n placeholders in an alarm definition's comment with 1-based entries from a data list,
 * handling one # per loop pass until none remains.
 */
using System.Text.RegularExpressions;
using ZenteRix.Api.Extensions;
using ZenteRix.Plugins.Alarm.Models;
using ZenteRix.Plugins.Alarm.Properties;

namespace ZenteRix.Plugins.Alarm.Extensions;

internal static class AlarmDefinitionExtensions
{
    /// <summary>
    /// Example: "Speed #1 at #2" with data ["120","3"] gives "Speed 120 at 3". A missing entry or
    /// null data gives an empty string, and a # without digits is just dropped, so "#0" becomes
    /// "0".
    /// </summary>
    internal static string GetFormattedComment(this AlarmDefinition alarmDefinition, IReadOnlyList<string> data)
    {
        string comment = alarmDefinition.Comment;
        while (comment.Contains("#"))
        {
            int dataSourceIndex = ExtractFirstDataTokenFromComment(comment) -1;
            if (dataSourceIndex >= 0)
            {
                string? dataToReplace = null;
                dataToReplace = data?.ElementAtOrDefault(dataSourceIndex);

                comment = new Regex("#[0-9]+").Replace(comment, _ => dataToReplace ?? "", 1);
            }
            else
                comment = comment.ReplaceFirst("#", "");
        }
        return comment;
    }

    /// <summary>
    /// Returns the number formed by the digits right after the first #, or -1 when there are no
    /// digits or they overflow int.
    /// </summary>
    private static int ExtractFirstDataTokenFromComment(string comment)
    {
        string tokenStr = "";
        int returnVal;
        int dataSourceStart = comment.IndexOf("#", StringComparison.Ordinal) + 1;
        for (int i = dataSourceStart; i < comment.Length; i++)
        {
            char n =  comment[i];
            bool isNumber = Regex.Match(n.ToString(), "[0-9]").Success;
            if (!isNumber)
            {
                break;
            }
            tokenStr = tokenStr + comment[i];
        }

        if (int.TryParse(tokenStr, out returnVal))
        {
            return returnVal;
        }
        
        return -1;
    }
}
