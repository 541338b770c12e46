/*
 * View model that wraps one export configuration for display, with its export status, consortium
 * name and a progress report. ProgressPercent has no field of its own and is read through the
 * current ProgressReport. Its change notification therefore comes only from the report's
 * ProgressTick event. The ProgressReport setter moves that subscription from the old report to the
 * new one, so only the current report updates the view.
 */
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.ExportData.Components;
using ZenteRix.Plugins.ExportData.Interfaces;
using System;

namespace ZenteRix.Plugins.ExportData.ViewModels
{
    internal class ConfigurationViewModel : ViewModelBase
    {
        private string consortiumName;
        private ExportStatus exportStatus;
        private ProgressReport progressReport;
        public ZenteRix.Plugins.ExportData.Interfaces.IExportConfiguration Config { get; }

        public ExportStatus ExportStatus
        {
            get => exportStatus;
            set
            {
                // Skipping an unchanged value keeps bindings from getting change events that carry
                // no change.
                if (exportStatus == value)
                    return;
                exportStatus = value;
                NotifyPropertyChanged(nameof(ExportStatus));

            }
        }
        public double ProgressPercent
        {
            // Never null after construction, because the private setter is only used by the
            // constructor with a new ProgressReport.
            get => ProgressReport.Percent;
        }

        public string ConsortiumName { get => consortiumName; set => SetProperty(ref consortiumName, value, nameof(ConsortiumName)); }
        public ProgressReport ProgressReport
        {
            get => progressReport;
            private set
            {
                // Without this guard, setting the same report would unsubscribe and then
                // resubscribe for no reason.
                if (progressReport == value)
                    return;
                // Unsubscribing from the old report stops it from still raising ProgressPercent
                // changes after it has been replaced.
                if (progressReport != null)
                    progressReport.ProgressTick -= HandleProgressTick;
                progressReport = value;
                if (value != null)
                    value.ProgressTick += HandleProgressTick;

            }
        }

        private void HandleProgressTick(object sender, EventArgs eventArgs)
        {
            NotifyPropertyChanged(nameof(ProgressPercent));
        }

        public ConfigurationViewModel(IExportConfiguration configuration)
        {
            Config = configuration;
            ExportStatus = ExportStatus.Idle;
            ProgressReport = new ProgressReport();
        }
    }
}
