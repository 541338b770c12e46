namespace ZenteRix.Api.AxisMapping
{
    public interface IXAxisMappingsController
    {
    }
}
