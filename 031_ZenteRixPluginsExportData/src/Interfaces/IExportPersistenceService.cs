/*
 * Save and Load take no arguments, so whatever they persist comes from the implementation's own
 * state.
 */
namespace ZenteRix.Plugins.ExportData.Interfaces
{
    internal interface IExportPersistenceService
    {
        void Save();
        void Load();
    }
}
