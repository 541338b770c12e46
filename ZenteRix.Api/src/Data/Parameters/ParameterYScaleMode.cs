namespace ZenteRix.Api.Data.Parameters
{
    public enum ParameterYScaleMode
    {
        Automatic,
        Display,
        Distribution
    }
}
