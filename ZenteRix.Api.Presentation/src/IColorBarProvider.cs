using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// The program's colour bars by title, and the view models the displays show them with.
    /// </summary>
    public interface IColorBarProvider
    {
        /// <summary>
        /// The colour bar of the title; null when there is none.
        /// </summary>
        ColorBarModel GetColorBarModel(string title);

        IColorBarViewModel CreateColorBarViewModel(ColorBarModel colorBarModel);
    }
}
