// Stand-in for ActiproSoftware.Windows.Unit (Actipro WPF shared library): a length, here in device-independent pixels or percent as its user takes it.
namespace ActiproSoftware.Windows
{
    public readonly struct Unit
    {
        public Unit(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public static implicit operator Unit(double value) => new Unit(value);
    }
}
