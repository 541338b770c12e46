using System;

namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// A view that the view factory creates: its data context is the view model registered with it; the
    /// actions run when it has loaded and when it has closed.
    /// </summary>
    public interface IView
    {
        object DataContext { get; set; }

        Action LoadedAction { get; set; }

        Action ClosedAction { get; set; }
    }
}
