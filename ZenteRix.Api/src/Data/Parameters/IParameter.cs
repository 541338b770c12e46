namespace ZenteRix.Api.Data.Parameters
{
    public interface IParameter
    {
    }
}
