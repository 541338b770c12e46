namespace PRIDETIX.SqlRace.UI.Services.Dialog
{
    /// <summary>
    /// Image shown beside the text of a message or exception dialog.
    /// </summary>
    public enum DialogImage
    {
        None,

        Error,

        Information,

        Question,

        Warning
    }
}
