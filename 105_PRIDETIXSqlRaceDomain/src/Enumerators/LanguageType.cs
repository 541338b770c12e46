namespace PRIDETIX.SqlRace.Domain.Enumerators {

    /// <summary>
    /// Sfdl is 0 and Mscript is 1; virtual parameter rows store this value as a column.
    /// </summary>
    public enum LanguageType : int {
        
        /// <summary>
        /// Specifies Sfdl (SqlRace Function Description Language) as the 
        /// language a function is specified in (used for parameter 
        /// conversion functions).
        /// </summary>
        Sfdl,

        /// <summary>
        /// Specifies MScript as the language a function is specified in 
        /// (used for virtual parameter functions).
        /// </summary>
        Mscript
    }
}
