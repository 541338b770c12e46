using ZenteRix.Api.Data;

namespace ZenteRix.Client.Platform.Data
{
    /// <summary>
    /// <see cref="IMarkerProperty"/> over a label of a SQL Race marker.
    /// </summary>
    public sealed class SqlRaceMarkerProperty : IMarkerProperty
    {
        private readonly PRIDETIX.SqlRace.Domain.MarkerLabel label;

        public SqlRaceMarkerProperty(PRIDETIX.SqlRace.Domain.MarkerLabel label)
        {
            // No copy is made: every property reads the label at the time of access, so later
            // changes to it show here.
            this.label = label;
        }

        public string Name => label.Name;

        public string Label => label.Label;

        public string Value => label.Value;

        public string Format => label.Format;

        public string Description => label.Description;

        public string Unit => label.Unit;
    }
}
