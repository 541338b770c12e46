namespace ZenteRix.Api.Core.System
{
    public class DisposableBase
    {
    }
}
