// Stand-in for SciChart.Charting3D.Model.NonUniformGridDataSeries3D<T> (SciChart WPF 3D charts): heights on a grid whose
// cell positions along x and z are given by functions of the cell index (read by the renderer).
using System;

namespace SciChart.Charting3D.Model
{
    public class NonUniformGridDataSeries3D<T>
    {
        private readonly Func<int, double> xPositions;
        private readonly Func<int, double> zPositions;
        private readonly T[,] heights;

        public NonUniformGridDataSeries3D(int xSize, int zSize, Func<int, double> xPositions, Func<int, double> zPositions)
        {
            this.xPositions = xPositions;
            this.zPositions = zPositions;
            heights = new T[zSize, xSize];
        }

        /// <summary>
        /// The height of the cell in row <paramref name="z"/>, column <paramref name="x"/>.
        /// </summary>
        public T this[int z, int x]
        {
            get => heights[z, x];
            set => heights[z, x] = value;
        }

        /// <summary>
        /// Sets every height back to the default.
        /// </summary>
        public void Clear()
        {
            Array.Clear(heights, 0, heights.Length);
        }
    }
}
