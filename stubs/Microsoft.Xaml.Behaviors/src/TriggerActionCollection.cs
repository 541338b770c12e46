// Stand-in for Microsoft.Xaml.Behaviors.Wpf: the actions of one trigger.
namespace Microsoft.Xaml.Behaviors
{
    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }
}
