using ZenteRix.Api.Presentation.FilterProviders;

namespace ZenteRix.Client.Presentation.FilterProviders
{
    /// <summary>
    /// <see cref="IErrorFilterProvider"/>: the errors (ids by group) that the error displays leave out.
    /// </summary>
    public sealed class ErrorFilterProvider : GroupedFiltersProvider, IErrorFilterProvider
    {
    }
}
