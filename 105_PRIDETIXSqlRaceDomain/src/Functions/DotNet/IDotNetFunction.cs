/*
 * Extends IFunction with a readable name and an initialization step that receives the function
 * manager.
 */
namespace PRIDETIX.SqlRace.Domain.Functions.DotNet
{
    public interface IDotNetFunction : IFunction
    {
        string Name { get; }

        void Initialize(IFunctionManager functionManager);
    }
}
