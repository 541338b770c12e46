/*
 * Holds a name and a value, settable only inside its assembly, and prints both as one line of
 * text.
 */
namespace PRIDETIX.SqlRace.Domain
{
    public class DataItem
    {
        public string Name { get; internal set; }

        public string Value { get; internal set; }

        public override string ToString()
        {
            return string.Format("Name: {0}, Value: {1}", Name, Value);
        }
    }
}
