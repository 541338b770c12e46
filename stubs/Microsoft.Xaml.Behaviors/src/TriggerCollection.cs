// Stand-in for Microsoft.Xaml.Behaviors.Wpf: the triggers of one element (Interaction.Triggers).
namespace Microsoft.Xaml.Behaviors
{
    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }
}
