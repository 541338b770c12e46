namespace ZenteRix.Api.Recorders
{
    public interface IRecorder
    {
    }
}
