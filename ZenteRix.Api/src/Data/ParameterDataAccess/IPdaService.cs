namespace ZenteRix.Api.Data.ParameterDataAccess
{
    public interface IPdaService
    {
    }
}
