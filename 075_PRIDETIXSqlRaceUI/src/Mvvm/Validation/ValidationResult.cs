using System.Collections.Generic;
using System.Linq;

namespace PRIDETIX.SqlRace.UI.Mvvm.Validation
{
    /// <summary>
    /// One validation error: its message and the members it concerns.
    /// </summary>
    internal class ValidationResult
    {
        public ValidationResult(string errorMessage, IEnumerable<string> memberNames = null)
        {
            ErrorMessage = errorMessage;
            MemberNames = memberNames?.ToList() ?? new List<string>();
        }

        public string ErrorMessage { get; }

        public IEnumerable<string> MemberNames { get; }

        public override string ToString() => ErrorMessage;
    }
}
