/*
 * Rewrites each bitwise-not operand in generated function text so that a $-prefixed name after "~"
 * is wrapped in Convert.ToUInt32. Operators are found by regex in text order, and only "~" matches
 * are acted on; the others pass through untouched. Replacements are collected first, then applied
 * to the whole string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    internal sealed class BitwiseTokenTransformer
        : ITokenTransformer
    {
        private const string BitwiseNot = "~";
        private const string Dollar = "$";
        private const string OperatorsPattern = @"[\~&|]|(<<)|(>>)|(!=)";
        private const string TokenWrapperFormatString = "Convert.ToUInt32({0})";
        private readonly IFindTokens tokenFinder;

        public BitwiseTokenTransformer(IFindTokens tokenFinder)
        {
            this.tokenFinder = tokenFinder;
        }

        public string Process(string tokenString)
        {
            var replacedTokens = new Dictionary<string, string>();

            var operators = Regex.Matches(tokenString, OperatorsPattern);

            foreach (Match match in operators.Cast<Match>().OrderBy(x => x.Index))
            {
                if (match.Value == BitwiseNot)
                {
                    // Finds the first name anywhere after the tilde; with TokenFinder, "~$a & $b;"
                    // yields "$a", giving the key "~$a".
                    var nearest = tokenFinder.Find(false, tokenString.Substring(match.Index + 1));
                    var token = string.Format("{0}{1}", match.Value, nearest);
                    var replacement = nearest;
                    // Only $-prefixed operands are wrapped, so "~$a" maps to
                    // "~Convert.ToUInt32($a)".
                    if (nearest.StartsWith(Dollar, StringComparison.Ordinal))
                    {
                        replacement = string.Format(TokenWrapperFormatString, nearest);
                    }

                    // A repeated operand is stored once; the later Replace rewrites every
                    // occurrence.
                    if (!replacedTokens.ContainsKey(token))
                    {
                        replacedTokens.Add(token, string.Format("{0}{1}", match.Value, replacement));
                    }
                }                
            }

            // Replacements run longest key first over the whole string, so a shorter key that is a
            // prefix of a longer one cannot rewrite the longer operand.
            return replacedTokens.OrderByDescending(x => x.Key.Length).Aggregate(tokenString, (current, tokenToReplace) => current.Replace(tokenToReplace.Key, tokenToReplace.Value));
        }
    }
}
