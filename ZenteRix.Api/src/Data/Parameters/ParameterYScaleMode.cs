namespace ZenteRix.Api.Data.Parameters
{
    public enum ParameterYScaleMode
    {
    }
}
