/*
 * A bindable car entry holding a name, a system type, a selected unit and its units; only
 * replacing Units raises change notification, and ToString shows the car name.
 */
using System.Collections.Generic;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry.Models
{
    internal class CarDefinition : ViewModelBase
    {
        private IList<UnitDefinition> units;

        public string CarName { get; set; }

        public UnitDefinition SelectedUnit { get; set; }

        public string SystemType { get; set; }

        public IList<UnitDefinition> Units
        {
            get => units;
            set => SetProperty(ref units, value);
        }

        public override string ToString() => CarName;
    }
}
