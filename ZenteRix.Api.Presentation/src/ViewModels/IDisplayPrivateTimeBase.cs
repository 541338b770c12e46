using ZenteRix.Api.Data;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A display that shows a time range of its own rather than its session's.
    /// </summary>
    public interface IDisplayPrivateTimeBase
    {
        IDataRange GetPrivateTimeBase();
    }
}
