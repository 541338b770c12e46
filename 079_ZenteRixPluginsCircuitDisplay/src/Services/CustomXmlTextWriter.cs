/*
 * Writes XML to a stream but drops the prefix and namespace from each element it starts, leaving
 * only local names.
 */
using System.IO;
using System.Xml;

namespace ZenteRix.Plugins.CircuitDisplay.Services
{
    public class CustomXmlTextWriter : XmlTextWriter
    {
        public CustomXmlTextWriter(System.IO.Stream stream) : base(stream, null) 
        { }
        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            // The empty namespace replaces whatever namespace the caller passed.
            base.WriteStartElement(null, localName, "");
        }

    }

}
