// Stand-in for Actipro's SyntaxEditor text framework: the indent text for an indent amount (tabs, or spaces when tabs are converted).
namespace ActiproSoftware.Text.Utility
{
    public static class StringHelper
    {
        public static string GetIndentText(bool convertTabsToSpaces, int tabSize, int amount)
        {
            if (amount <= 0)
                return string.Empty;
            if (convertTabsToSpaces || tabSize <= 0)
                return new string(' ', amount);
            return new string('\t', amount / tabSize) + new string(' ', amount % tabSize);
        }
    }
}
