using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    /// <summary>
    /// Represents the function in our own SQLRace function language. (Similar in structure to that defined in CSV files).
    /// Function depends on a particular driver implementing it.
    /// Function could be from a driver or from a user.
    /// </summary>
    internal class UserFunction
    {
        #region private fields

        private readonly string functionText;
        List<string> sourceIdentifiers;
        #endregion

        #region ctor

        /// <summary>
        /// Derives the source identifiers from the function text through Parse.
        /// </summary>
        public UserFunction(string functionText)
        {
            this.functionText = functionText;
            sourceIdentifiers = Parse(functionText);
        }

        /// <summary>
        /// Identifiers are stored as given and the text is not parsed, so the caller must keep the
        /// two consistent.
        /// </summary>
        public UserFunction(string functionText, List<string> identifiers)
        {
            this.functionText = functionText;
            sourceIdentifiers = identifiers;
        }
        #endregion

        #region properties

        /// <summary>
        /// Returns the stored list itself, not a copy, so a caller's changes show in this instance.
        /// </summary>
        public List<string> SourceIdentifiers
        {
            get
            {
                return sourceIdentifiers;
            }
        }

        public string FunctionText
        {
            get { return functionText; }
        }
        #endregion



        private List<string> Parse(string functionText)
        {
            return new List<string>() { "vCar:chassis" };
        }




    }
}
