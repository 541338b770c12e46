namespace ZenteRix.Api.Diagnostics
{
    public interface IAtlasMetrics
    {
    }
}
