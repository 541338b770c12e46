// Stand-in for SciChart.Charting.ChartModifiers.ModifierGroup (SciChart WPF charts): several chart modifiers used together.
using System.Collections.ObjectModel;
using System.Windows.Markup;

namespace SciChart.Charting.ChartModifiers
{
    [ContentProperty(nameof(ChildModifiers))]
    public class ModifierGroup : ChartModifierBase
    {
        /// <summary>
        /// Each modifier added becomes the group's logical child, so it takes the group's data context.
        /// </summary>
        public ModifierGroup()
        {
            ChildModifiers.CollectionChanged += (sender, e) =>
            {
                foreach (ChartModifierBase modifier in e.NewItems ?? new ChartModifierBase[0])
                {
                    AddLogicalChild(modifier);
                }
            };
        }

        public ObservableCollection<ChartModifierBase> ChildModifiers { get; } = new ObservableCollection<ChartModifierBase>();
    }
}
