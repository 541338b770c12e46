using System;
using System.Collections.Generic;
using ZenteRix.Plugins.CircuitDisplay.Models;

namespace ZenteRix.Plugins.CircuitDisplay.Services
{
    /// <summary>
    /// Carries a generated set of points together with the lap length they were built from. Both
    /// properties have public setters, so a handler can replace either after the event is raised.
    /// </summary>
    internal class CircuitGeneratedEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// The constructor for the generated circuit event argumnents.
        /// </summary>
        /// <param name="points"></param>
        /// <param name="lapDistance"></param>
        public CircuitGeneratedEventArgs(IEnumerable<AutoGeneratePoint> points, double lapDistance)
        {
            Points = points;
            LapDistance = lapDistance;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Distance covered throughout an entire Lap.
        /// </summary>
        public double LapDistance { get; set; }

        /// <summary>
        /// List of all the points created.
        /// </summary>
        public IEnumerable<AutoGeneratePoint> Points { get; set; }
        #endregion
    }
}
