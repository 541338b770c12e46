using System.Collections.Generic;
using System.Windows;

namespace ZenteRix.Plugins.CircuitDisplay.Services
{
    /// <summary>
    /// Immutable from outside once built, since every setter is private; the list is stored as
    /// passed, so the caller and this value share the same list. EndPoint and EndPointAngle hold
    /// where and at what heading a built path finishes, for measuring how far it misses its start.
    /// </summary>
    internal struct CircuitPositionData
    {
        #region Constructors
        /// <summary>
        /// The constructor for circuit position data.
        /// </summary>
        /// <param name="dataPoints"></param>
        /// <param name="endPoint"></param>
        /// <param name="endPointAngle"></param>
        /// <param name="distance"></param>
        public CircuitPositionData(List<Point> dataPoints, Point endPoint, double endPointAngle, double distance)
        {
            DataPoints = dataPoints;
            EndPoint = endPoint;
            EndPointAngle = endPointAngle;
            Distance = distance;
        }
        #endregion

        #region Properties
        /// <summary>
        /// List of all the points in the circuit.
        /// </summary>
        public List<Point> DataPoints { get; private set; }

        /// <summary>
        /// The ending point of a circuit, used to determine error.
        /// </summary>
        public Point EndPoint { get; private set; }

        /// <summary>
        /// The angle of the final point in relation to the starting point
        /// </summary>
        public double EndPointAngle { get; private set; }

        /// <summary>
        /// The distance covered throughout the circuit.
        /// </summary>
        public double Distance { get; private set; }
        #endregion
    }
}
