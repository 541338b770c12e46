// Stand-in for CSMatIO's MatFileWriter (not served): writes a MAT-file level 5 (header, then one miMATRIX element an array) to the writer when created; uncompressed, as its callers ask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using csmatio.types;

namespace csmatio.io
{
    public class MatFileWriter
    {
        public MatFileWriter(BinaryWriter writer, ICollection<MLArray> data, bool compress)
        {
            var header = Encoding.ASCII.GetBytes(("MATLAB 5.0 MAT-file, Created on: " + DateTime.Now.ToString("ddd MMM dd HH:mm:ss yyyy")).PadRight(116));
            writer.Write(header, 0, 116);
            writer.Write(new byte[8]);
            writer.Write((short)0x0100);
            writer.Write(Encoding.ASCII.GetBytes("IM"));
            foreach (var array in data)
            {
                array.Write(writer, true);
            }

            writer.Flush();
        }
    }
}
