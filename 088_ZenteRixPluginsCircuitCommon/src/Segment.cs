/*
 * A circuit position that adds a segment type, serialized as a data contract with an empty
 * namespace and able to copy itself.
 */
namespace ZenteRix.Plugins.Circuit.Common
{
    using System;

    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class Segment : CircuitPosition, ICloneable
    {
        [System.Runtime.Serialization.DataMember]
        public SegmentType Type { get; set; }

        /// <summary>
        /// Returns a new Segment carrying the type, distances, name and name display settings.
        /// </summary>
        public object Clone()
        {
            return new Segment
            {
                Type = this.Type,
                Distance = this.Distance,
                StartDistance = this.StartDistance,
                IsNameVisible = this.IsNameVisible,
                Name = this.Name,
                NamePosition = this.NamePosition
            };
        }
    }
}
