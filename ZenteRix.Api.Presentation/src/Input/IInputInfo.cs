namespace ZenteRix.Api.Presentation.Input
{
    /// <summary>
    /// A user input handed to a view model: the view model it is for.
    /// </summary>
    public interface IInputInfo
    {
        /// <summary>
        /// The view model the input is for.
        /// </summary>
        System.Guid ViewModelId { get; }
    }
}
