// Stand-in for CSMatIO's MLArray (not served): a named MATLAB array that writes its class, dimensions and data in the MAT level 5 format.
using System.IO;

namespace csmatio.types
{
    public abstract class MLArray
    {
        internal const int MiInt8 = 1, MiUInt16 = 4, MiInt32 = 5, MiUInt32 = 6, MiDouble = 9, MiMatrix = 14;

        protected MLArray(string name, int[] dimensions, int matlabClass)
        {
            Name = name;
            Dimensions = dimensions;
            MatlabClass = matlabClass;
        }

        public string Name { get; }

        public int[] Dimensions { get; }

        internal int MatlabClass { get; }

        internal int Size => Dimensions[0] * Dimensions[1];

        /// <summary>Writes the whole miMATRIX element; inside a structure the name is written empty.</summary>
        internal void Write(BinaryWriter writer, bool named)
        {
            using var body = new MemoryStream();
            using (var bodyWriter = new BinaryWriter(body))
            {
                var flags = new byte[8];
                flags[0] = (byte)MatlabClass;
                WriteElement(bodyWriter, MiUInt32, flags);
                var dims = new byte[Dimensions.Length * 4];
                for (var i = 0; i < Dimensions.Length; i++)
                {
                    System.BitConverter.GetBytes(Dimensions[i]).CopyTo(dims, i * 4);
                }

                WriteElement(bodyWriter, MiInt32, dims);
                WriteElement(bodyWriter, MiInt8, named ? System.Text.Encoding.ASCII.GetBytes(Name) : new byte[0]);
                WriteData(bodyWriter);
            }

            WriteElement(writer, MiMatrix, body.ToArray());
        }

        protected abstract void WriteData(BinaryWriter writer);

        /// <summary>A data element: type, byte count, the bytes, padded to 8 bytes.</summary>
        internal static void WriteElement(BinaryWriter writer, int type, byte[] data)
        {
            writer.Write(type);
            writer.Write(data.Length);
            writer.Write(data);
            writer.Write(new byte[(8 - data.Length % 8) % 8]);
        }
    }
}
