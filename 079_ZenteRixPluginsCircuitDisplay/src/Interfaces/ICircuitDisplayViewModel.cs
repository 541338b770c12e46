namespace ZenteRix.Plugins.CircuitDisplay.Interfaces
{
    /// <summary>
    /// The circuit display's view model.
    /// </summary>
    public interface ICircuitDisplayViewModel
    {
    }
}
