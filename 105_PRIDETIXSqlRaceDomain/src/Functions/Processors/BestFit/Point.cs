/*
 * Mutable X and Y pair that serves as one sample point for polynomial fitting.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.Processors.BestFit
{
    public struct Point
    {
        public double X;
        public double Y;

        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
