// Stand-in for Microsoft.Xaml.Behaviors.Wpf: the behaviours of one element (Interaction.Behaviors).
namespace Microsoft.Xaml.Behaviors
{
    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }
}
