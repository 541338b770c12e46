using System.Windows.Input;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.Dialogs
{
    /// <summary>
    /// The view model of <see cref="IResetParameterModelWindow"/>.
    /// </summary>
    public interface IResetParameterModelViewModel
    {
        ICommand ResetCommand { get; }
    }
}
