/*
 * Forwards session detail name/value updates to a LoadSessionFileInterop instance, either one pair
 * or two parallel arrays at a time, after checking the inputs.
 */
using System;
using MATLoadSessionFileInterop;

namespace ZenteRixSessionApi
{
    internal class SessionDetail : ISessionDetail
    {
        private readonly LoadSessionFileInterop loadSessionFileInterop;

        public SessionDetail(LoadSessionFileInterop sessionFileInterop)
        {
            loadSessionFileInterop = sessionFileInterop;
        }

        public void Update(string detailName, string detailValue)
        {
            if (detailName == null)
            {
                throw new ArgumentNullException("detailName", "Detail name is null.");
            }

            if (detailValue == null)
            {
                throw new ArgumentNullException("detailValue", "Detail value is null.");
            }

            // Only null is rejected here; an empty name or value is passed on as is.
            loadSessionFileInterop.UpdateSessionDetail(detailName, detailValue);
        }

        public void Update(string[] detailNames, string[] detailValues)
        {
            if (detailNames == null)
            {
                throw new ArgumentNullException("detailNames", "Detail names array is null.");
            }

            if (detailValues == null)
            {
                throw new ArgumentNullException("detailValues", "Detail values array is null.");
            }

            // All checks finish before any update, so mismatched arrays such as two names and one
            // value send nothing.
            if (detailNames.Length != detailValues.Length)
            {
                throw new ArgumentException("Session details input counts must be same.");
            }
            // Pairs go out in index order; if one call throws, the pairs before it have already
            // been passed on.
            for (int i = 0; i < detailNames.Length; i++)
            {
                loadSessionFileInterop.UpdateSessionDetail(detailNames[i], detailValues[i]);
            }
        }
    }
}
