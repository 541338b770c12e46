/*
 * Accumulates validation messages in insertion order. Each Add or AddFormat builds a new list from
 * the old messages plus the new one and replaces Errors, so a list already read from Errors is not
 * changed by later adds.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenteRix.Plugins.FunctionEditor.Validation
{
    internal sealed class FunctionValidationResults
    {
        public FunctionValidationResults()
        {
            this.Errors = new List<string>();
        }

        public IReadOnlyList<string> Errors { get; private set; }

        public void AddFormat(string error, params object[] args)
        {
            this.Errors = this.Errors.Concat(new List<string> { string.Format(error, args) }).ToList();
        }

        public void Add(string error)
        {
            this.Errors = this.Errors.Concat(new List<string> { error }).ToList();
        }
    }
}
