namespace ZenteRix.Api.Model
{
    public interface IModelController
    {
    }
}
