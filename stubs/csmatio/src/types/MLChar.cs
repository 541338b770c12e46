// Stand-in for CSMatIO's MLChar (not served): a 1×n character array, written as UTF-16 code units.
using System.IO;
using System.Text;

namespace csmatio.types
{
    public class MLChar : MLArray
    {
        private readonly string value;

        public MLChar(string name, string value)
            : base(name, new[] { 1, (value ?? string.Empty).Length }, 4)
        {
            this.value = value ?? string.Empty;
        }

        protected override void WriteData(BinaryWriter writer)
        {
            WriteElement(writer, MiUInt16, Encoding.Unicode.GetBytes(value));
        }
    }
}
