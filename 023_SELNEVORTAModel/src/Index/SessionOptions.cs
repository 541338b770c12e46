/*
 * Holds an optional list of property names. A null options object, a null list and an empty list
 * all count as empty.
 */
using System.Collections.Generic;

namespace SELNEVO.RTA.Model.Index
{
    public class SessionOptions
    {
        public IList<string> Properties { get; set; }

        public bool HasProperties => Properties != null && Properties.Count > 0;

        public static readonly SessionOptions None = new SessionOptions();

        public static bool IsNullOrEmpty(SessionOptions options)
        {
            if (options == null) return true;
            return !options.HasProperties;
        }
    }
}
