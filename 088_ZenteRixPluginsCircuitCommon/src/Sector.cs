/*
 * A circuit position that adds an optional colour, serialized as a data contract with an empty
 * namespace and able to copy itself.
 */
namespace ZenteRix.Plugins.Circuit.Common
{
    using System;
    using ZenteRix.Api.Core;

    [System.Runtime.Serialization.DataContract(Namespace = "")]
    public class Sector : CircuitPosition, ICloneable
    {
        [System.Runtime.Serialization.DataMember]
        public AtlasColor? Colour { get; set; }

        /// <summary>
        /// Returns a new Sector carrying the colour, distances, name and name display settings,
        /// typed as object per ICloneable.
        /// </summary>
        public object Clone()
        {
            return new Sector
            {
                Colour = this.Colour,
                Distance = this.Distance,
                StartDistance = this.StartDistance,
                IsNameVisible = this.IsNameVisible,
                Name = this.Name,
                NamePosition = this.NamePosition
            };
        }
    }
}
