namespace ZenteRixSessionApi
{
    /// <summary>
    /// An interface for detail session information
    /// </summary>
    public interface ISessionDetail
    {
        /// <summary>
        /// Modify a session detail entry with a new value. An exception is thrown if the specified session detail doesn't exist in the header of the multiSSN.
        /// </summary>
        /// <param name="detailName">Detail name</param>
        /// <param name="detailValue">Detail value</param>
        void Update(string detailName, string detailValue);

        /// <summary>
        /// This method modifies pairs of existing details, that is those that occur in the multiSSN. Both the old and new values must be presented to the method. 
        /// </summary>
        /// <param name="detailNames">Detail name</param>
        /// <param name="detailValues">Detail value</param>
        void Update(string[] detailNames, string[] detailValues);
    }
}
