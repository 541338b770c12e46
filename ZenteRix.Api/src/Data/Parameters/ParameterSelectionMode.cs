namespace ZenteRix.Api.Data.Parameters
{
    /// <summary>
    /// How a selection of parameters is made: in place of the current one (New), toggling each (Toggle), or by a drag
    /// and drop (IsDragDrop).
    /// </summary>
    public enum ParameterSelectionMode
    {
        New,
        Toggle,
        IsDragDrop
    }
}
