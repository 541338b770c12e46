namespace RENVINIX.LicenceManager.LicenseService
{
    /// <summary>
    /// A key and value pair as the licensing web service's client hands it over (the team list that
    /// TeamSelection shows: Key is the team id, Value the name shown).
    /// </summary>
    public class KeyValuePairWSOfStringString
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
