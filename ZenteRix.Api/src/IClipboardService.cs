namespace ZenteRix.Api
{
    public interface IClipboardService
    {
    }
}
