namespace ZenteRix.Api.Recorders
{
    public interface IRecordersService
    {
    }
}
