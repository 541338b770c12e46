// Stand-in for Actipro's SyntaxEditor text framework: a group of patterns that make one kind of token; matches the longest of its patterns.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ActiproSoftware.Text.Lexing.Implementation
{
    public class DynamicLexicalPatternGroup
    {
        private List<Regex> regexes;

        public DynamicLexicalPatternGroup(DynamicLexicalPatternType type, string key, IClassificationType classificationType)
        {
            Type = type;
            Key = key;
            ClassificationType = classificationType;
        }

        public DynamicLexicalPatternType Type { get; }

        public string Key { get; }

        public IClassificationType ClassificationType { get; }

        public int TokenId { get; set; }

        public CaseSensitivity CaseSensitivity { get; set; } = CaseSensitivity.Sensitive;

        public string LookAheadPattern { get; set; }

        public string LookBehindPattern { get; set; }

        public List<DynamicLexicalPattern> Patterns { get; } = new List<DynamicLexicalPattern>();

        /// <summary>Length of the longest pattern that matches at the offset, 0 when none does.</summary>
        public int Match(string text, int offset)
        {
            if (regexes == null)
                regexes = BuildRegexes();
            int best = 0;
            foreach (var regex in regexes)
            {
                var match = regex.Match(text, offset);
                if (match.Success && match.Length > best)
                    best = match.Length;
            }
            return best;
        }

        private List<Regex> BuildRegexes()
        {
            var options = RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant;
            if (CaseSensitivity == CaseSensitivity.Insensitive)
                options |= RegexOptions.IgnoreCase;
            string lookBehind = LookBehindPattern == null ? string.Empty : "(?<=" + ExpandMacros(LookBehindPattern) + ")";
            string lookAhead = LookAheadPattern == null ? string.Empty : "(?=" + ExpandMacros(LookAheadPattern) + ")";
            var list = new List<Regex>();
            foreach (var pattern in Patterns)
            {
                string body = Type == DynamicLexicalPatternType.Explicit ? Regex.Escape(pattern.Pattern) : ExpandMacros(pattern.Pattern);
                list.Add(new Regex(@"\G" + lookBehind + "(?:" + body + ")" + lookAhead, options));
            }
            return list;
        }

        /// <summary>The named character classes the patterns use; '#' is literal (the patterns are read ignoring white space).</summary>
        private static string ExpandMacros(string pattern)
        {
            return pattern
                .Replace("{LineTerminatorWhitespace}", @"\s")
                .Replace("{LineTerminator}", @"\n")
                .Replace("{Whitespace}", @"[\t ]")
                .Replace("{NonWord}", @"\W")
                .Replace("{Word}", @"\w")
                .Replace("{Alpha}", @"\p{L}")
                .Replace("{Digit}", @"\d")
                .Replace("#", @"\#");
        }
    }
}
