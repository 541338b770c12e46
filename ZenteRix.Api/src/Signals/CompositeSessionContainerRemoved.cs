namespace ZenteRix.Api.Signals
{
    public class CompositeSessionContainerRemoved
    {
    }
}
