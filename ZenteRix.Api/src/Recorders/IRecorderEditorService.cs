namespace ZenteRix.Api.Recorders
{
    public interface IRecorderEditorService
    {
    }
}
