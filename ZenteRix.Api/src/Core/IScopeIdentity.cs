namespace ZenteRix.Api.Core
{
    public interface IScopeIdentity
    {
    }
}
