using Autofac;

namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// A constructor argument of type <typeparamref name="T"/> handed to a view model that a view is opened with.
    /// </summary>
    public sealed class Parameter<T> : TypedParameter
    {
        public Parameter(T value)
            : base(typeof(T), value)
        {
        }
    }
}
