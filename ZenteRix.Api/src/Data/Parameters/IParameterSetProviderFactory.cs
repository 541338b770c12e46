namespace ZenteRix.Api.Data.Parameters
{
    public interface IParameterSetProviderFactory
    {
        /// <summary>
        /// A new parameter set provider, for a display of its own.
        /// </summary>
        IParameterSetProvider Create();
    }
}
