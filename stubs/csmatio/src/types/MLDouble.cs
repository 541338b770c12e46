// Stand-in for CSMatIO's MLDouble (not served): a real double matrix, stored column by column.
using System;
using System.IO;

namespace csmatio.types
{
    public class MLDouble : MLArray
    {
        private readonly double[] columnPacked;

        /// <summary>A matrix of vals.Length rows, each of vals[0].Length columns.</summary>
        public MLDouble(string name, double[][] vals)
            : base(name, new[] { vals.Length, vals.Length == 0 ? 0 : vals[0].Length }, 6)
        {
            columnPacked = new double[Size];
            for (var row = 0; row < Dimensions[0]; row++)
            {
                for (var column = 0; column < Dimensions[1]; column++)
                {
                    columnPacked[column * Dimensions[0] + row] = vals[row][column];
                }
            }
        }

        /// <summary>A matrix of m rows from values packed column by column.</summary>
        public MLDouble(string name, double[] vals, int m)
            : base(name, new[] { m, m == 0 ? 0 : vals.Length / m }, 6)
        {
            columnPacked = vals;
        }

        protected override void WriteData(BinaryWriter writer)
        {
            var bytes = new byte[Size * 8];
            Buffer.BlockCopy(columnPacked, 0, bytes, 0, bytes.Length);
            WriteElement(writer, MiDouble, bytes);
        }
    }
}
