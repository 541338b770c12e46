using System;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///   Exception that is thrown when the loader referenced in the call to open a session does not currently exist in the system.
    /// </summary>
    public class SessionLoaderNotExistsException : Exception
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref = "SessionLoaderNotExistsException" /> class.
        /// </summary>
        /// <param name = "fileName">The name of the loader that caused the error.</param>
        public SessionLoaderNotExistsException(string fileName) : base(string.Empty)
        {
            FileName = fileName;
        }

        /// <summary>
        ///   Returns the name of the loader that caused the error.
        /// </summary>
        public string FileName { get; private set; }
    }
}
