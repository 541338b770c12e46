/*
 * Declares one call that turns function text into an IVirtualTemplate instance.
 */
namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    public interface IVirtualParameterCompiler
    {
        IVirtualTemplate GetExecutingFunction(string functionText);
    }
}
