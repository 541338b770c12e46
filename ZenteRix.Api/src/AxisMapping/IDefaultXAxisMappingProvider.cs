namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The x-axis mapping a display starts with (the workbook's default).
    /// </summary>
    public interface IDefaultXAxisMappingProvider
    {
        IXAxisMappingInstance DefaultXAxisMappingInstance { get; }
    }
}
