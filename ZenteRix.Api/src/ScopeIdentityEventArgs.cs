namespace ZenteRix.Api
{
    public class ScopeIdentityEventArgs
    {
    }
}
