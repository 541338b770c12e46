/*
 * Model data service that every implementer exports to MEF, adding registration and removal of
 * descriptor-and-settings pairs.
 */
using System.ComponentModel.Composition;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

[InheritedExport]
public interface IModelDataServiceManager : IModelDataService, IDataService
{
    void RegisterModelForExecution(IModelDescriptor modelDescriptor, IModelSettings modelSettings);
    void UnregisterModel(IModelDescriptor modelDescriptor, IModelSettings modelSettings);
}
