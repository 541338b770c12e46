/*
 * Contract for a disposable controller. It is initialised with shared numeric properties and a
 * work queue, builds processors on that queue, and adds or removes parameters.
 */
using System;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Work;
using ZenteRix.Plugins.NumericDisplay.Models;

namespace ZenteRix.Plugins.NumericDisplay.Controllers
{
    internal interface INumericDisplayController : IDisposable
    {
        void AddParameter(IParameterController parameterController);
        void CreateProcessors(IWorkQueue workQueue);
        void Initialise(CommonNumericProperties commonNumericProperties, IWorkQueue workQueue);
        void RemoveParameter(IParameterController parameterController);
    }
}
