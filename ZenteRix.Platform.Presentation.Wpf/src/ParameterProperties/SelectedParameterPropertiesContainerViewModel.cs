using System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ParameterProperties;

namespace ZenteRix.Platform.Presentation.Wpf.ParameterProperties
{
    /// <summary>
    /// <see cref="ISelectedParameterPropertiesContainerViewModel{T}"/>: creates the display's parameter properties view
    /// model for the parameter the container is opened on (handed in with the view model's parameters).
    /// </summary>
    public sealed class SelectedParameterPropertiesContainerViewModel<T> : ISelectedParameterPropertiesContainerViewModel<T>
    {
        public SelectedParameterPropertiesContainerViewModel(Func<IParameterController, T> contentFactory, IParameterController parameterController)
        {
            Content = contentFactory(parameterController);
        }

        public T Content { get; }
    }
}
