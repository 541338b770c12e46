using ZenteRix.Api.Model;

namespace ZenteRix.Api
{
    /// <summary>
    /// The docking layouts of the workbook's windows, as text that the workbook keeps.
    /// </summary>
    public interface ISerialisedLayoutProvider
    {
        string GetSerialisedLayoutForWindow(string identity);

        void SetSerializedLayoutForWindow(string serializationId, string layout);

        /// <summary>
        /// Forgets the layouts of every window but the main one.
        /// </summary>
        void ClearCollection();

        /// <summary>
        /// The layout of the source (a page or a floating display) for its copy, naming the copy's displays.
        /// </summary>
        string DuplicateSerialisedLayout(DisplayContainer sourceModel, DisplayContainer clonedModel);
    }
}
