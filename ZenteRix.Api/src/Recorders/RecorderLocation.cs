namespace ZenteRix.Api.Recorders
{
    /// <summary>
    /// Where the recorders are kept (the General/Workbook "RecorderLocation" setting): with the workbook, or dedicated to
    /// the program, whatever workbook is loaded.
    /// </summary>
    public enum RecorderLocation
    {
        Workbook,
        Dedicated
    }
}
