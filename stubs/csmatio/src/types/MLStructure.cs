// Stand-in for CSMatIO's MLStructure (not served): a structure array whose fields are set per element; a field never set is written as an empty matrix.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace csmatio.types
{
    public class MLStructure : MLArray
    {
        private const int FieldNameLength = 64;
        private readonly List<string> fieldNames = new List<string>();
        private readonly Dictionary<(string, int), MLArray> fields = new Dictionary<(string, int), MLArray>();

        public MLStructure(string name, int[] dims)
            : base(name, dims, 2)
        {
        }

        public MLArray this[string name, int index]
        {
            get => fields.TryGetValue((name, index), out var value) ? value : null;
            set
            {
                if (!fieldNames.Contains(name))
                {
                    fieldNames.Add(name);
                }

                fields[(name, index)] = value;
            }
        }

        protected override void WriteData(BinaryWriter writer)
        {
            WriteElement(writer, MiInt32, System.BitConverter.GetBytes(FieldNameLength));
            var names = new byte[fieldNames.Count * FieldNameLength];
            for (var i = 0; i < fieldNames.Count; i++)
            {
                Encoding.ASCII.GetBytes(fieldNames[i]).CopyTo(names, i * FieldNameLength);
            }

            WriteElement(writer, MiInt8, names);
            for (var index = 0; index < Size; index++)
            {
                foreach (var field in fieldNames)
                {
                    (this[field, index] ?? new MLDouble(string.Empty, new double[0], 0)).Write(writer, false);
                }
            }
        }
    }
}
