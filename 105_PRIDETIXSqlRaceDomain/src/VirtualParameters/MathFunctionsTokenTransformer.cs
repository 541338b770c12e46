/*
 * Rewrites generated function text in two passes. First, every "^" becomes a pow(left,right) call.
 * Then each known function name, including the new pow calls and pi, gains an "SfdlProcessors."
 * prefix so that it binds to the static helpers. Each "^" is taken right to left, and the operand
 * on each side is the nearest parenthesised group, number or $-prefixed name; names come from the
 * injected finder and numbers from a local NumberFinder. Each power becomes a literal key text
 * with its pow replacement, and all keys are substituted longest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    internal sealed class MathFunctionsTokenTransformer
        : ITokenTransformer
    {
        private const string OperatorsPattern = @"\^";
        private const string PowerOf = "^";
        private const string PowerOfTokenFormatString = "pow({0},{1})";
        /// <summary>
        /// Names match only as whole words followed by "(" or a space, while pi matches as a bare
        /// word. Because of the word boundaries, "atan" never matches inside "atan2".
        /// </summary>
        private const string TrigPattern = @"(\bacos\b|\basin\b|\batan2\b|\batan\b|\bcos\b|\bcosh\b|\bsinh\b|\bsin\b|\btanh\b|\btan\b|\babs\b|\bdiv\b|\bexp\b|\bfloor\b|\bln\b|\blog\b|\bfmod\b|\bmax\b|\bmin\b|\bmod\b|\bpow\b|\bsqrt\b|\bNoLog\b|\bBitOfWord\b|\bnot\b|\beps\b)(?=\(| )|(\bpi\b)";
        /// <summary>
        /// "$&amp;" re-inserts the matched name, so "sin(x)" becomes "SfdlProcessors.sin(x)".
        /// </summary>
        private const string TrigReplacementPattern = "SfdlProcessors.$&";
        private readonly IFindTokens tokenFinder;

        public MathFunctionsTokenTransformer(IFindTokens tokenFinder)
        {
            this.tokenFinder = tokenFinder;
        }

        public string Process(string tokenString)
        {
            // Powers are rewritten first so that the pow calls they produce are prefixed by the
            // second pass.
            return ProcessSfdlProcessors(ProcessPowerOf(tokenString));
        }

        private static int FindNearestNumberPosition(bool reverse, string text)
        {
            // The lookbehind stops digits that follow a letter, digit or underscore, as in "$a1",
            // from counting as a number. A leading minus is part of the match, so "^-1" yields
            // "-1".
            var matches = Regex.Matches(text, @"(?<!\w)([-0-9]+(?:\.[0-9]*)?)");
            if (matches.Count == 0)
            {
                return -1;
            }
            var index = reverse ? matches.Count - 1 : 0;
            return matches[index].Index;
        }

        /// <summary>
        /// Looks for a bracket group touching the operator, skipping spaces. In reverse mode the
        /// text ends with "^" and the group must close just before it; the result is the index of
        /// its "(" plus the text from there up to the "^", so "(a+b)^" gives (0, "(a+b)"), and any
        /// spaces before "^" stay in the text. In forward mode the text starts with "^" and the
        /// group must open just after it; the result is the "(" index plus the text from index 1
        /// through the ")". Returns null when no group touches the operator or its brackets do not
        /// balance.
        /// </summary>
        private static KeyValuePair<int, string>? FindNearestParenthesisGroup(bool reverse, string text)
        {
            var characters = text.ToCharArray();
            if (characters.Length > 1)
            {
                var i = reverse ? characters.Length - 2 : 1;
                while (i > 0 && i < characters.Length && char.IsWhiteSpace(characters[i]))
                {
                    i += reverse ? -1 : 1;
                }
                if (i > 0 && i < characters.Length)
                {
                    var ch = characters[i];
                    if ((reverse && ch == ')') || (!reverse && ch == '('))
                    {
                        var level = 1;
                        var reset = i;
                        i += reverse ? -1 : 1;
                        while (i >= 0 && i < characters.Length && level > 0)
                        {
                            ch = characters[i];
                            switch (ch)
                            {
                                case '(':
                                    level += reverse ? -1 : 1;
                                    break;
                                case ')':
                                    level += reverse ? 1 : -1;
                                    break;
                                default:
                                    break;
                            }
                            if (level == 0)
                            {
                                if (reverse)
                                {
                                    return new KeyValuePair<int, string>(i, text.Substring(i, characters.Length - i - 1));
                                }
                                return new KeyValuePair<int, string>(reset, text.Substring(1, i));
                            }
                            i += reverse ? -1 : 1;
                        }
                    }
                }
            }
            return null;
        }

        private static int FindNearestTokenPosition(bool reverse, string text)
        {
            // Uses the same pattern as TokenFinder: a name must be followed by a listed delimiter,
            // and the "^" that ends the left-hand text counts as one.
            var matches = Regex.Matches(text, @"\$([a-zA-Z0-9:_]*)(?=[ ;\r\n^=|%!?*{}&~+-/()\[\]>><<])");
            if (matches.Count > 0)
            {
                var index = reverse ? matches.Count - 1 : 0;
                return matches[index].Index;
            }
            return -1;
        }

        private static string ProcessSfdlProcessors(string tokenString)
        {
            return Regex.Replace(tokenString, TrigPattern, TrigReplacementPattern);
        }

        private string ProcessPowerOf(string tokenString)
        {
            var operators = Regex.Matches(tokenString, OperatorsPattern);
            var replacedTokens = new Dictionary<string, string>();
            var numberFinder = new NumberFinder();
            string nextToken = null, nextValue = null;

            // Right to left, so in a chain such as "a^b^c" the power to the right is known first.
            foreach (Match match in operators.Cast<Match>().OrderByDescending(x => x.Index))
            {
                if (match.Value == PowerOf)
                {
                    // These substrings read one character before and one after "^", so "^" must be
                    // neither first nor last; VirtualParameterContext's leading "return" and
                    // trailing ";" keep it inside.
                    var spaceLeft = tokenString.Substring(match.Index - 1, 2) == string.Format(" {0}", PowerOf);
                    var spaceRight = tokenString.Substring(match.Index, 2) == string.Format("{0} ", PowerOf);
                    // text runs up to and including "^", and reverse runs from "^" to the end, so
                    // both sides keep the operator as their boundary.
                    var text = tokenString.Substring(0, match.Index + 1);
                    var reverse = tokenString.Substring(match.Index);

                    var numberMatchIndex = FindNearestNumberPosition(true, text);
                    var tokenMatchIndex = FindNearestTokenPosition(true, text);
                    var bracketCharacterIndex = FindNearestParenthesisGroup(true, text);
                    var bracketCharacterStartIndex = bracketCharacterIndex != null ? bracketCharacterIndex.Value.Key : -1;
                    var bracketCharacterLength = bracketCharacterIndex != null ? bracketCharacterIndex.Value.Value.Length : 0;
                    string left;
                    // The group wins when it ends past the start of the last number and the last
                    // name, i.e. when it sits nearer the operator. In "return $a*(2)^", "(2)"
                    // spans 10 + 3 = 13, which is past "$a" at 7 and "2" at 11.
                    if (bracketCharacterIndex != null && bracketCharacterStartIndex + bracketCharacterLength > Math.Max(numberMatchIndex, tokenMatchIndex))
                    {
                        left = bracketCharacterIndex.Value.Value;
                    }
                    else
                    {
                        // Otherwise the later of the last number and the last name is used; in
                        // "return $a*2^" that is "2" at 10 rather than "$a" at 7.
                        left = numberMatchIndex > tokenMatchIndex ? numberFinder.Find(true, text) : tokenFinder.Find(true, text);
                    }

                    var numberMatchIdndexRight = FindNearestNumberPosition(false, reverse);
                    var tokenMatchIndexRight = FindNearestTokenPosition(false, reverse);
                    var bracketCharacterIndexRight = FindNearestParenthesisGroup(false, reverse);
                    var bracketCharacterStartIndexRight = bracketCharacterIndexRight != null ? bracketCharacterIndexRight.Value.Key : -1;
                    string right;
                    // A group is found only when "(" directly follows "^" after spaces, before any
                    // digit, minus or "$", so a found group is always chosen.
                    if (bracketCharacterIndexRight != null && bracketCharacterStartIndexRight > -1 && bracketCharacterStartIndexRight < Math.Min((numberMatchIdndexRight > -1 ? numberMatchIdndexRight : int.MaxValue), (tokenMatchIndexRight > -1 ? tokenMatchIndexRight : int.MaxValue)))
                    {
                        right = bracketCharacterIndexRight.Value.Value;
                    }
                    else
                    {
                        // Without a number the first name is used; otherwise whichever starts
                        // first. In "^2*$b;" the number "2" at 1 comes before "$b" at 3.
                        if (numberMatchIdndexRight < 0)
                        {
                            right = tokenFinder.Find(false, reverse);
                        }
                        else if (tokenMatchIndexRight < 0)
                        {
                            right = numberFinder.Find(false, reverse);
                        }
                        else
                        {
                            right = numberMatchIdndexRight < tokenMatchIndexRight ? numberFinder.Find(false, reverse) : tokenFinder.Find(false, reverse);
                        }
                    }

                    // Add token to replace
                    if (!string.IsNullOrEmpty(left) && !string.IsNullOrEmpty(right))
                    {
                        var token = left;
                        // A group already carries any spaces next to "^" in its own text, so the
                        // space flags apply only to number and name operands. "return 2 ^ 3;"
                        // gives the key "2 ^ 3" and the value "pow(2,3)".
                        if (spaceLeft && bracketCharacterIndex == null)
                        {
                            token += " " + PowerOf;
                        }
                        else
                        {
                            token += PowerOf;
                        }
                        if (spaceRight && bracketCharacterIndexRight == null)
                        {
                            token += " ";
                        }
                        token += right;
                        var value = string.Format(PowerOfTokenFormatString, left, right);
                        // "^" is right associative: a power that starts at the right operand is
                        // taken whole as the exponent, so "a^b^c" is one key, pow(a,pow(b,c)).
                        if (nextToken != null && reverse.Substring(1).TrimStart().StartsWith(nextToken, StringComparison.Ordinal))
                        {
                            // Cuts the right operand off the end of the key and appends the whole
                            // inner key in its place.
                            token = token.Substring(0, token.Length - right.Length) + nextToken;
                            value = string.Format(PowerOfTokenFormatString, left, nextValue);
                        }
                        // The same power text found twice is stored once; the Replace below
                        // rewrites every occurrence.
                        if (!replacedTokens.ContainsKey(token))
                        {
                            replacedTokens.Add(token, value);
                        }
                        // These are updated only when a key is built, so an operator with a
                        // missing operand keeps the previous chain state.
                        nextToken = token;
                        nextValue = value;
                    }
                }
            }
            // Replaced one key at a time, longest first so that a shorter key cannot rewrite part
            // of a longer operand; a chain's key is longer than the keys of its parts.
            foreach (var pair in replacedTokens.OrderByDescending(x => x.Key.Length))
            {
                // A key already swallowed by a longer key's replacement is no longer present and
                // is skipped. With "2^3^2", "3^2" is gone once "2^3^2" has become pow(2,pow(3,2)).
                if (tokenString.Contains(pair.Key))
                {
                    tokenString = tokenString.Replace(pair.Key, pair.Value);
                }
            }
            return tokenString;
        }
    }
}
