/*
 * A mutable marker property with six text fields; the copy constructor copies each field from any
 * IMarkerProperty, so the new object can be edited without touching the source object.
 */
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.MarkersEditor.Models
{
    internal class MarkerProperty : IMarkerProperty
    {
        public MarkerProperty() { }

        /// <summary>
        /// Fields are copied one to one, and a null source throws on the first read.
        /// </summary>
        public MarkerProperty(IMarkerProperty markerProperty)
        {
            Name = markerProperty.Name;
            Label = markerProperty.Label;
            Value = markerProperty.Value;
            Format = markerProperty.Format;
            Description = markerProperty.Description;
            Unit = markerProperty.Unit;
        }

        public string Name { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
        public string Format { get; set; }
        public string Description { get; set; }
        public string Unit { get; set; }
    }
}
