/*
 * Abstract base for named places along a circuit whose label can be positioned and hidden; names
 * start out visible.
 */
using System.Runtime.Serialization;
using System.Windows;

namespace ZenteRix.Plugins.Circuit.Common
{
    [DataContract(Namespace = "")]
    public abstract class CircuitPosition
    {
        protected CircuitPosition()
        {
            IsNameVisible = true;
        }

        [DataMember]
        public double Distance { get; set; }
        /// <summary>
        /// Not a DataMember, so serialization leaves it out.
        /// </summary>
        public double StartDistance { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Point? NamePosition { get; set; }
        [DataMember]
        public bool IsNameVisible { get; set; }
    }
}
