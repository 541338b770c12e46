using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Api.Signals;

namespace ZenteRix.Client.Presentation.ParameterProperties
{
    /// <summary>
    /// <see cref="IParameterPropertyService"/>: the values that parameters' properties have for the whole workbook are
    /// the named values of the open workbook's parameter models (by the parameter's identifier). Clearing one, or
    /// resetting all the models on <see cref="ResetParameterModels"/>, marks the workbook dirty and announces each
    /// property that changed with <see cref="ParameterPropertyChanged"/>.
    /// </summary>
    public sealed class ParameterPropertyService : IParameterPropertyService
    {
        private readonly object sync = new object();
        private readonly ISignalBus signalBus;
        private readonly IWorkbookService workbookService;
        private IDisposable resetSubscription;

        public ParameterPropertyService(IWorkbookService workbookService, ISignalBus signalBus)
        {
            this.workbookService = workbookService;
            this.signalBus = signalBus;
        }

        public void SetupParameterResetSubscriber()
        {
            lock (sync)
            {
                resetSubscription ??= signalBus.Subscribe<ResetParameterModels>(_ => ResetParameterModels());
            }
        }

        public bool HasGlobalValue(string parameterIdentifier, string propertyName)
        {
            return GetParameterModels(parameterIdentifier).Any(m => m.Values.ContainsKey(propertyName));
        }

        public void ClearGlobalValue(string parameterIdentifier, string propertyName)
        {
            var models = GetParameterModels(parameterIdentifier).Where(m => m.Values.ContainsKey(propertyName)).ToList();
            if (models.Count == 0)
            {
                return;
            }

            foreach (var model in models)
            {
                model.RemoveValue(propertyName);
            }

            workbookService.SetWorkbookDirty();
            signalBus.Send(new ParameterPropertyChanged(new ParameterPropertyDetails(parameterIdentifier, propertyName)));
        }

        private IEnumerable<ParameterModel> GetParameterModels(string parameterIdentifier)
        {
            var workbook = workbookService.CurrentWorkbook;
            return workbook == null
                ? Enumerable.Empty<ParameterModel>()
                : workbook.Parameters.Where(m => m.MappedIdentifier == parameterIdentifier).ToList();
        }

        /// <summary>
        /// The open workbook's parameter models are dropped, so that every parameter property goes back to its default.
        /// </summary>
        private void ResetParameterModels()
        {
            var workbook = workbookService.CurrentWorkbook;
            if (workbook == null || workbook.Parameters.Count == 0)
            {
                return;
            }

            var changed = workbook.Parameters.SelectMany(m => m.Values.Keys.Select(p => new ParameterPropertyDetails(m.MappedIdentifier, p))).ToList();
            workbook.Parameters.Clear();
            workbookService.SetWorkbookDirty();
            foreach (var details in changed)
            {
                signalBus.Send(new ParameterPropertyChanged(details));
            }
        }
    }
}
