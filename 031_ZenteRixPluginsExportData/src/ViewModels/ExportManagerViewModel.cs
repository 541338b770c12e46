/*
 * Drives the export manager view: it shows stored export configurations as ConfigurationViewModel
 * wrappers and the loaded sessions, and runs, edits or deletes configurations through commands.
 * One controller made in the constructor tracks the chosen session and the loaded-session list,
 * while each export builds a separate controller from the factory. The stored collection's
 * CollectionChanged keeps Configurations in step, and the view's SelectionChanged command fills
 * SelectedConfigurations, which the batch commands read. Consortium names are recomputed whenever
 * the session or the stored collection changes, and every per-item command rejects a configuration
 * whose ExportStatus is InProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Extensions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.ExportData.Enums;
using ZenteRix.Plugins.ExportData.Interfaces;
using ZenteRix.Plugins.ExportData.Model;
using ZenteRix.Plugins.ExportData.Properties;
using ZenteRix.Api.Core.Diagnostics;

namespace ZenteRix.Plugins.ExportData.ViewModels
{
    internal sealed class ExportManagerViewModel : ViewModelBase
    {
        private readonly IExportConfigurationCollection configurationCollection;
        private readonly IDialogProvider dialogProvider;
        private readonly IDispatcherSchedulerProvider dispatcherSchedulerProvider;
        /// <summary>
        /// Shared controller that holds the selected session and supplies loaded sessions and
        /// licensed consortiums; exports never run on it.
        /// </summary>
        private readonly IExportController exportController;
        private readonly IExportControllerFactory exportControllerFactory;
        private readonly IExportPersistenceService exportPersistenceService;
        private readonly ILogger logger;
        private readonly IViewService viewService;

        /// <summary>
        /// Goes false when a multicore SQL session is chosen and back to true for any other choice,
        /// including null.
        /// </summary>
        public bool SupportsExport { get; private set; } = true;

        public ExportManagerViewModel(IViewService viewService, IExportConfigurationCollection configurationCollection,
                                      IDialogProvider dialogProvider, IExportPersistenceService exportPersistenceService,
                                      IExportControllerFactory exportControllerFactory, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ILogger logger)
        {
            this.viewService = viewService;
            this.dialogProvider = dialogProvider;
            this.exportPersistenceService = exportPersistenceService;
            this.exportControllerFactory = exportControllerFactory;
            // Created once here; ExportWithModel asks the factory for a fresh controller on every
            // export.
            this.exportController = exportControllerFactory.Create();
            this.dispatcherSchedulerProvider = dispatcherSchedulerProvider;
            this.logger = logger;

            // A change of the controller's Session is passed on to the view as a change of
            // Sessions.
            exportController.PropertyChanged += HandleControllerPropertyChanged;

            this.configurationCollection = configurationCollection;
            this.configurationCollection.CollectionChanged += HandleConfigurationCollectionChanged;

            InitialiseCommands();
            // Seeded with the sessions loaded now; HandleLoadedSessionChanged refills it later.
            Sessions = new DeferredNotificationObservableCollection<Session>(exportController.GetLoadedSessions());
            // One wrapper per stored configuration, in the collection's order; later additions are
            // appended by HandleConfigurationCollectionChanged.
            Configurations = new DeferredNotificationObservableCollection<ConfigurationViewModel>(
                (from x in configurationCollection
                    select new ConfigurationViewModel(x)).ToArray());
            exportController.LoadedSessionsChanged += HandleLoadedSessionChanged;
            SelectedConfigurations = new DeferredNotificationObservableCollection<ConfigurationViewModel>();
            // Must run after Configurations exists, since it walks that list to fill each
            // ConsortiumName.
            UpdateConfigurationConsortiumNames();
        }

        public IDeferredNotificationObservableCollection<ConfigurationViewModel> Configurations { get; set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand DeleteSelectedCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand EditSelectedCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }

        public ICommand ExportSelectedCommand { get; private set; }

        public ICommand NewExportCommand { get; private set; }

        private DeferredNotificationObservableCollection<ConfigurationViewModel> SelectedConfigurations { get; set; }

        /// <summary>
        /// Reads back from the controller, so after a multicore session is chosen the getter
        /// returns null.
        /// </summary>
        public ISession SelectedSession
        {
            get => exportController.Session;
            set
            {
                //Work around of export data does not support multicore session type(s)
                if (value?.Source.SessionSummary.SessionType.ToLower() == SessionSourceType.MultiCoreSql.ToString().ToLower())
                {
                    // The session type matches MultiCoreSql case-insensitively; the controller
                    // then gets no session, so SelectedSession stays null and ExportCommand is
                    // disabled.
                    SupportsExport = false;
                    exportController.Session = null;
                }
                else
                {
                    SupportsExport = true;
                    exportController.Session = value;
                }

                foreach (var config in configurationCollection)
                {
                    // Every stored configuration takes the new session's key, or the empty
                    // composite key when the session is cleared.
                    config.CompositeSessionKey = value?.Key ?? SELNEVO.Core.CompositeSessionKey.Empty;
                }

                // Needed because a ConsortiumId of 0 shows Unchanged only while no session is set.
                UpdateConfigurationConsortiumNames();
            }
        }

        public ICommand SelectionChanged { get; private set; }

        public DeferredNotificationObservableCollection<Session> Sessions { get; }

        /// <summary>
        /// Returns null when the configuration is already exporting, false when validation fails or
        /// ExecuteExport throws, and true once the export has started, not finished.
        /// ExportSelectedCommand stops on false but moves past null.
        /// </summary>
        private bool? ExportWithModel(ConfigurationViewModel model)
        {
            if (model.ExportStatus == ExportStatus.InProgress)
                return null;

            // A controller per export keeps this run's session and configuration apart from the
            // shared exportController.
            var controller = exportControllerFactory.Create();
            controller.Session = SelectedSession;
            controller.LoadConfiguration(model.Config);
            // Assumes a session is selected; ExportCommand and ExportSelectedCommand are enabled
            // only when one is.
            controller.ConnectionStringFrom = controller.Session.Source.SessionSummary.ConnectionString;

            // ValidateExport fills errors through ref; the question text is appended and the whole
            // is formatted into the prompt.
            string errors = null;
            if (!controller.ValidateExport(ref errors))
            {
                errors += Resources.QuickExportInvalidMessageQuestion;
                if (dialogProvider.ShowYesNoMessageBox(string.Format(Resources.QuickExportInvalidMessage, errors), null) ==
                    DialogResult.Yes)
                {
                    // Yes opens the editor and leaves the status as it was; either answer still
                    // returns false, which halts a batch export.
                    EditCommand.Execute(model);
                }
                else
                {
                    model.ExportStatus = ExportStatus.Failed;
                }

                return false;
            }

            try
            {
                // Set before the task starts so the CanExecute of every per-item command rejects
                // this configuration while it runs.
                model.ExportStatus = ExportStatus.InProgress;

                // The continuation may run off the UI thread. Only a faulted task counts as
                // failed; a cancelled task is marked Done.
                controller.ExecuteExport(model.ProgressReport).ContinueWith(prevTask =>
                {
                    model.ExportStatus = prevTask.IsFaulted ? ExportStatus.Failed : ExportStatus.Done;
                });
                return true;
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while starting ExecuteExport land here; faults inside the
                // returned task reach the continuation instead.
                model.ExportStatus = ExportStatus.Failed;
                logger.Error("Error exporting data", ex);
                dialogProvider.ShowErrorMessageBox(
                    Resources.ErrorDuringExportMessage + @": " + ex.Message,
                    Resources.ErrorDuringExportTitle, null, false);
                return false;
            }
        }

        /// <summary>
        /// Keeps Configurations in step with the stored collection by diffing the event's old and
        /// new items; an event that carries neither list changes nothing.
        /// </summary>
        private void HandleConfigurationCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Items must be ExportConfiguration instances at runtime, or the Cast throws.
            var oldItems = e.OldItems?.Cast<ExportConfiguration>().ToArray() ?? new ExportConfiguration[0];
            var newItems = e.NewItems?.Cast<ExportConfiguration>().ToArray() ?? new ExportConfiguration[0];

            // An item in both lists, as in a Move, is neither added nor removed; e.g. a Replace
            // with old [A] and new [B] removes A's wrapper and adds one for B.
            var addedItems = newItems.Except(oldItems);
            var removedItems = oldItems.Except(newItems);

            Configurations.RemoveAll(x => removedItems.Contains(x.Config));
            // New wrappers go to the end, whatever index the event gave.
            Configurations.AddRange(addedItems.Select(x => new ConfigurationViewModel(x)).ToArray());

            UpdateConfigurationConsortiumNames();
        }

        /// <summary>
        /// Only Ibrc and Lib configurations show a consortium; the others get an empty name. For
        /// those two formats, the id is looked up in the licensed list, e.g. id 7 with no licensed
        /// match gives Unknown, and id 0 gives Unchanged while no session is set.
        /// </summary>
        private void UpdateConfigurationConsortiumNames()
        {
            // Fetched once per pass and shared by every configuration.
            var consortiumList = exportController.GetLicencedConsortiums();
            foreach (var configuration in Configurations)
            {
                switch (configuration.Config.Format)
                {
                    case ExportFormatType.Ibrc:
                    case ExportFormatType.Lib:
                        break;
                    default:
                        configuration.ConsortiumName = string.Empty;
                        continue;
                }

                var consortium = consortiumList.FirstOrDefault(option => option.Id == configuration.Config.ConsortiumId);
                if (configuration.Config.ConsortiumId == 0)
                    configuration.ConsortiumName = exportController.Session == null ? "Unchanged" : consortium?.Name ?? "Unknown";
                else
                    configuration.ConsortiumName = consortium?.Name ?? "Unknown";
            }
        }

        /// <summary>
        /// Relays the controller's Session change so the view re-reads Sessions.
        /// </summary>
        private void HandleControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(exportController.Session))
                NotifyPropertyChanged(nameof(Sessions));
        }

        private void HandleLoadedSessionChanged(object sender, EventArgs eventArgs)
        {
            // The refill is scheduled on the dispatcher so the bound collection changes on that
            // thread, and it replaces the list with the controller's current sessions.
            Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher,
                               () => { Sessions.ClearAndAddRange(exportController.GetLoadedSessions()); });
        }

        private void InitialiseCommands()
        {
            // Opens the export window with no configuration parameter.
            NewExportCommand =
                new DelegateCommand(() => { viewService.OpenOrActivateWindow(Resources.ExportDataWindow); });

            // Removes the Config from the stored collection, whose CollectionChanged drops the
            // wrapper, then persists; disabled for null or for a running export.
            DeleteCommand = new DelegateCommand<ConfigurationViewModel>(model =>
                                                                        {
                                                                            if (dialogProvider.
                                                                                    ShowYesNoMessageBox(
                                                                                     Resources.ExportManagerDeletingConfigurationConfirmation,
                                                                                     null) == DialogResult.Yes)
                                                                            {
                                                                                configurationCollection.Remove(
                                                                                 model.Config);
                                                                                exportPersistenceService.Save();
                                                                            }
                                                                        },
                                                                        x => x != null &&
                                                                             x.ExportStatus != ExportStatus.InProgress);

            DeleteSelectedCommand = new DelegateCommand(() =>
                                                        {
                                                            // The prompt text is singular for exactly one
                                                            // selection and plural otherwise.
                                                            if (dialogProvider.ShowYesNoMessageBox(
                                                                 SelectedConfigurations.Count == 1
                                                                     ? Resources.
                                                                       ExportManagerDeletingConfigurationConfirmation
                                                                     : Resources.
                                                                       ExportManagerDeletingMultipleConfigurationConfirmation,
                                                                 null) == DialogResult.Yes)
                                                            {
                                                                // Loops over a snapshot, since removals may change
                                                                // SelectedConfigurations during the loop; Save runs
                                                                // once after all removals.
                                                                foreach (var configuration in
                                                                    SelectedConfigurations.ToArray())
                                                                    configurationCollection.Remove(
                                                                     configuration.Config);
                                                                exportPersistenceService.Save();
                                                            }
                                                        },
                                                        () => SelectedConfigurations.Any() && SelectedConfigurations.All(x => DeleteCommand.CanExecute(x)));

            EditCommand = new DelegateCommand<ConfigurationViewModel>(model =>
                                                                       {
                                                                           // The configuration reaches the window as an Autofac
                                                                           // TypedParameter of type ExportConfiguration.
                                                                           viewService.OpenOrActivateWindow(
                                                                               Resources.ExportDataWindow,
                                                                               new TypedParameter(typeof(ExportConfiguration), model.Config));
                                                                       },
                                                                       x => x != null &&
                                                                            x.ExportStatus != ExportStatus.InProgress);

            // Needs exactly one selection that EditCommand would accept.
            EditSelectedCommand = new DelegateCommand(() =>
                                                      {
                                                          EditCommand.Execute(SelectedConfigurations.First());
                                                      }, () => SelectedConfigurations.Count == 1 && EditCommand.CanExecute(SelectedConfigurations.First()));

            // Starts one export and ignores its result; also needs a selected session.
            ExportCommand =
                new DelegateCommand<ConfigurationViewModel>(
                    model => { ExportWithModel(model); },
                    x => x != null &&
                         x.ExportStatus != ExportStatus.InProgress && SelectedSession != null);

            // Exports in selection order and stops at the first false result; e.g. with A valid, B
            // invalid and then C, A starts, B prompts and C is not tried. A null from an item
            // already running does not stop the loop.
            ExportSelectedCommand = new DelegateCommand(() =>
                                                        {
                                                            foreach (var config in SelectedConfigurations.ToArray())
                                                                if (ExportWithModel(config) == false)
                                                                    return;
                                                        },
                                                        () => SelectedConfigurations.Any() &&
                                                              SelectedConfigurations.All(x => ExportCommand.CanExecute(x)));

            // Receives the view's selected items; null or empty clears the selection, and
            // otherwise every item must be a ConfigurationViewModel or the Cast throws.
            SelectionChanged = new DelegateCommand<IList>(models =>
                                                          {
                                                              var selectedItems = models?.Cast<ConfigurationViewModel>().ToList();
                                                              if (selectedItems == null || selectedItems.Count == 0)
                                                              {
                                                                  SelectedConfigurations.ClearRange();
                                                                  return;
                                                              }
                                                              SelectedConfigurations.ClearAndAddRange(selectedItems);
                                                          });
        }
    }
}
