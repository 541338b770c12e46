using ZenteRix.Api.Model;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A view model that the view factory puts behind a view; <see cref="Model"/> is the workbook model it
    /// presents, if any.
    /// </summary>
    public interface IViewModel
    {
        ModelBase Model { get; }
    }
}
