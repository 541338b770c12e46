namespace ZenteRix.Api.Model
{
    public class ParameterSetModel
    {
    }
}
