namespace ZenteRix.Api.Recorders
{
    public interface IRecordersMappingManager
    {
    }
}
