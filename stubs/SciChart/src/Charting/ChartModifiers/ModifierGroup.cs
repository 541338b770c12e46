// Stand-in for SciChart.Charting.ChartModifiers.ModifierGroup (SciChart WPF charts): several chart modifiers used together.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace SciChart.Charting.ChartModifiers
{
    [ContentProperty(nameof(ChildModifiers))]
    public class ModifierGroup : ChartModifierBase
    {
        public ObservableCollection<ChartModifierBase> ChildModifiers { get; } = new ObservableCollection<ChartModifierBase>();
    }
}
