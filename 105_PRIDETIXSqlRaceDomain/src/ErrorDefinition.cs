using System;
using System.Xml.Linq;
using SELNEVO.Core;

namespace PRIDETIX.SqlRace.Domain
{
    /// <summary>
    /// Defines an error that a logging application can raise: the parameters that carry its
    /// current and logged state and the bit of those parameters that flags it.
    /// </summary>
    [Serializable]
    public class ErrorDefinition : EntityBase, IEntityWithSessionKey
    {
        public ErrorDefinition(string errorDefinitionName, string group, string currentErrorIdentifier, string loggedErrorIdentifier, string text, byte bit)
        {
            if (string.IsNullOrEmpty(errorDefinitionName))
            {
                throw new ArgumentNullException(nameof(errorDefinitionName));
            }

            ErrorDefinitionName = errorDefinitionName;
            Group = group ?? string.Empty;
            CurrentErrorIdentifier = currentErrorIdentifier ?? string.Empty;
            LoggedErrorIdentifier = loggedErrorIdentifier ?? string.Empty;
            Text = text ?? string.Empty;
            Bit = bit;
        }

        public string ErrorDefinitionName { get; }

        public string Group { get; }

        public string CurrentErrorIdentifier { get; }

        public string LoggedErrorIdentifier { get; }

        public string Text { get; }

        public byte Bit { get; }

        /// <summary>
        /// Key of the session the definition belongs to.
        /// </summary>
        public SessionKey SessionKey { get; set; }

        /// <summary>
        /// Reads an errorDefinition element: its name, group, current and logged error
        /// identifiers, text and bit attributes.
        /// </summary>
        internal static ErrorDefinition CreateFromXml(XElement element)
        {
            return new ErrorDefinition(
                (string)element.Attribute("name"),
                (string)element.Attribute("group"),
                (string)element.Attribute("currentErrorIdentifier"),
                (string)element.Attribute("loggedErrorIdentifier"),
                (string)element.Attribute("text"),
                byte.Parse((string)element.Attribute("bit") ?? "0"));
        }

        public override string ToString()
        {
            return $"ErrorDefinitionName: {ErrorDefinitionName}, Group: {Group}, CurrentErrorIdentifier: {CurrentErrorIdentifier}, LoggedErrorIdentifier: {LoggedErrorIdentifier}, Bit: {Bit}";
        }
    }
}
