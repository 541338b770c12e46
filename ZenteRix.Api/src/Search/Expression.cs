using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Filter;

namespace ZenteRix.Api.Search
{
    /// <summary>
    /// The session browser's query: every term must hold (a property holds one of the term's values) and every
    /// keyword must appear in one of the session's details; the sort order goes with it.
    /// </summary>
    public class Expression
    {
        public string Keywords { get; set; }

        public string SortField { get; set; }

        public ListSortDirection SortDirection { get; set; }

        public List<ExpressionTerm> Terms { get; set; } = new List<ExpressionTerm>();

        /// <summary>
        /// Whether the session matches the query.
        /// </summary>
        public bool IsMatch(ISessionSummary sessionSummary)
        {
            var properties = sessionSummary.Properties;
            foreach (var term in Terms ?? new List<ExpressionTerm>())
            {
                properties.TryGetValue(term.Name, out var value);
                if (!(term.Values ?? new List<object>()).Any(v => TypeAwareComparer.AreEqual(v, value)))
                {
                    return false;
                }
            }

            if (string.IsNullOrWhiteSpace(Keywords))
            {
                return true;
            }

            var texts = properties.Values.Select(v => Convert.ToString(v, CultureInfo.CurrentCulture))
                .Append(sessionSummary.Key.ToString())
                .Append(sessionSummary.FileSessionPath)
                .Where(t => t != null)
                .ToList();
            return Keywords.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .All(k => texts.Any(t => t.IndexOf(k, StringComparison.CurrentCultureIgnoreCase) >= 0));
        }
    }
}
