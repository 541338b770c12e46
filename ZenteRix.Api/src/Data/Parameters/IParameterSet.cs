namespace ZenteRix.Api.Data.Parameters
{
    public interface IParameterSet
    {
        string Identifier { get; }
    }
}
