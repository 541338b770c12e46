namespace ZenteRix.Api.Presentation.Dialogs
{
    /// <summary>
    /// The button a user closed a message box with.
    /// </summary>
    public enum DialogResult
    {
        None,
        Ok,
        OK = Ok,
        Cancel,
        Yes,
        No
    }
}
