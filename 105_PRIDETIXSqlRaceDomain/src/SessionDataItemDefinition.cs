namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    ///   Class to represent a session data item definition. 
    ///   Use the constructor to create a new session data item definition.
    /// </summary>
    public class SessionDataItemDefinition
    {
        /// <summary>
        /// Pairs an item name with its expected type; created only inside this assembly.
        /// </summary>
        private readonly string name;
        private readonly SessionItemType type;

        internal SessionDataItemDefinition(string name, SessionItemType type)
        {
            this.name = name;
            this.type = type;
        }

        /// <summary>
        ///   Gets the session data item definition name.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        ///   Gets the session data item definition type.
        /// </summary>
        public SessionItemType Type
        {
            get { return type; }
        }

        /// <summary>
        ///   Returns the session data item definition as a string. Displays the name and type.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Name: {0}, Type: {1}", name, type);
        }
    }
}
