/*
 * Drives the configuration import/export window: it builds checkable trees of settings from
 * configuration XML, lets the user pick categories and exclusions, and hands the work to an
 * import/export service created in the constructor with five settings agents registered on it.
 * Export reads the current configuration (profile null) into the export tree, asks for a target
 * file and profile name, confirms replacing an existing profile, then exports on a new thread.
 * Import first extracts a chosen bundle and lists its profiles; choosing a profile sets the
 * category checks from what the package holds and builds the import tree. The import then backs up
 * the current configuration unless the profile is "Backup", and applies the selected profile. Long
 * work runs on the new-thread scheduler, the dialogs that follow it are scheduled back on the
 * dispatcher, and IsBusy is set around the work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.ConfigurationManagement.Interfaces;
using ZenteRix.Plugins.ConfigurationManagement.Properties;
using ZenteRix.Plugins.ConfigurationManagement.Services;

namespace ZenteRix.Plugins.ConfigurationManagement.ViewModels
{
	/// <summary>
	/// The six categories each have three flags: export checks feed ExportConfiguration, import
	/// checks feed ImportConfiguration, and source-file flags report what a selected package holds
	/// and copy themselves into the import checks.
	/// </summary>
	internal class ImportExportViewModel : ViewModelBase
	{
		private readonly IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider;
		private readonly IDialogProvider dialogProvider;
		private readonly IFileSystemProvider fileSystemProvider;
		private readonly IImportExportService importExportService;
		private readonly ILogger logger;
		private readonly IDispatcherSchedulerProvider schedulerProvider;
		private List<string> availableProfiles;
		private string exportFolderLocation;
		private string exportProfileName;
		private DuplicateFileAction importFileAction;
		private string importFileBundleName;
		private bool isAlarmsExportChecked;
		private bool isAlarmsImportChecked;
		private bool isAlarmsSourceFilesIncluded;
		private bool isBitConfigExportChecked;
		private bool isBitConfigImportChecked;
		private bool isBitConfigSourceFilesIncluded;
		private bool isBundleSelected;
		private bool isCircuitsExportChecked;
		private bool isCircuitsImportChecked;
		private bool isCircuitSourceFilesIncluded;
		private bool isConstantsExportChecked;
		private bool isConstantsImportChecked;
		private bool isConstantSourceFilesIncluded;
		private bool isExportFolderSelected;
		private bool isFunctionsExportChecked;
		private bool isFunctionsImportChecked;
		private bool isFunctionSourceFilesIncluded;
		private bool isPCU8DExportChecked;
		private bool isPCU8DImportChecked;
		private bool isPCU8DSourceFilesIncluded;
		private bool isProfileSelected;
		/// <summary>
		/// Folder returned by extracting the chosen bundle; the SelectedProfileToImport setter
		/// passes it to every IsSourceFileIncluded query, so a bundle must be extracted before a
		/// profile is chosen.
		/// </summary>
		private string lastImportedConfigPackageLocation;
		/// <summary>
		/// Recomputed by the ExportProfileName setter on each assignment, and it is the only
		/// condition CanExecuteExport checks.
		/// </summary>
		private bool profileNameValid;
		private string selectedProfileToImport;

		/// <summary>
		/// Root collection of the export tree; BuildTree clears it and adds a single root node, and
		/// GetExcludedItems walks it when exporting.
		/// </summary>
		public ObservableCollection<ISettingItemViewModel> ExportedSettingItemsViewModels { get; } = new ObservableCollection<ISettingItemViewModel>();

		public ObservableCollection<ISettingItemViewModel> ImportedSettingItemsViewModels { get; } = new ObservableCollection<ISettingItemViewModel>();

		public ImportExportViewModel(
			IDialogProvider dialogProvider,
			IFileSystemProvider fileSystemProvider,
			IConfigurationService configurationService,
			ILegacyConfigurationService legacyConfigurationService,
			ISqlRaceConfigurationService sqlRaceConfigurationService,
			IDatabaseConnectionConfigurationService databaseConnectionConfigurationService,
			IFileService fileService,
			IAtlasEnvironmentInfoProvider atlasEnvironmentInfoProvider,
			IDispatcherSchedulerProvider schedulerProvider,
			IImportExportFactory importExportFactory,
			ILogger logger)
		{
			this.dialogProvider = dialogProvider;
			this.schedulerProvider = schedulerProvider;
			this.atlasEnvironmentInfoProvider = atlasEnvironmentInfoProvider;
			this.logger = logger;
			this.fileSystemProvider = fileSystemProvider;

			// The service is built from the shared dependencies; the legacy and database
			// connection services reach it only through the agents registered below.
			importExportService = importExportFactory.Create(fileService, configurationService, sqlRaceConfigurationService, fileSystemProvider, atlasEnvironmentInfoProvider, logger);
			importExportService.RegisterSettingsAgent(new RoamingConfigurationAgent(configurationService, atlasEnvironmentInfoProvider));
			importExportService.RegisterSettingsAgent(new SqlRaceConfigurationAgent(sqlRaceConfigurationService, atlasEnvironmentInfoProvider));
			importExportService.RegisterSettingsAgent(new RecorderConfigurationAgent(configurationService));
			importExportService.RegisterSettingsAgent(new RegistryConfigurationAgent(legacyConfigurationService));
			importExportService.RegisterSettingsAgent(new DatabaseConfigurationAgent(databaseConnectionConfigurationService));

			// Only the export and import commands have a can-execute check; choosing a folder or a
			// bundle is always allowed.
			SelectImportBundleCommand = new DelegateCommand(ExecuteSelectImportBundleCommand);
			ExecuteExportCommand = new DelegateCommand(HandleExecuteExportCommand, CanExecuteExport);
			ExecuteImportCommand = new DelegateCommand(HandleExecuteImportCommand, CanExecuteImport);
			SelectExportFolderCommand = new DelegateCommand(ExecuteSelectExportFolderCommand);

			// Assigning null through the setter also sets ProfileNameValid to false, so export
			// starts disabled until a valid name is entered.
			IsExportFolderSelected = false;
			ExportProfileName = null;
			// Both views wrap the ObservableCollections, so the trees shown in the window follow
			// whatever BuildTree puts into them.
			ExportedSettingItemsView = CreateExportedSettingItemsView();
			ImportedSettingItemsView = CreateImportedSettingItemsView();
		}

		/// <summary>
		/// Profiles listed in the last extracted bundle; assigned only after extraction has
		/// succeeded.
		/// </summary>
		public List<string> AvailableProfiles
		{
			get
			{
				return availableProfiles;
			}

			set
			{
				SetProperty(ref availableProfiles, value, "AvailableProfiles");
			}
		}

		public ICommand ExecuteExportCommand { get; set; }

		public ICommand ExecuteImportCommand { get; set; }

		public ICollectionView ExportedSettingItemsView { get; }

		public string ExportFolderLocation
		{
			get
			{
				return exportFolderLocation;
			}

			private set
			{
				SetProperty(ref exportFolderLocation, value, "ExportFolderLocation");
			}
		}

		public string ExportProfileName
		{
			get
			{
				return exportProfileName;
			}

			set
			{
				// Validity is computed from the incoming value before it is stored, so
				// ProfileNameValid always matches the name being set. Example: "Race1" is valid,
				// while "Race 1" and "Race_1" are not.
				ProfileNameValid = IsValidProfilename(value);
				SetProperty(ref exportProfileName, value, "ExportProfileName");
			}
		}

		public ICollectionView ImportedSettingItemsView { get; }

		public DuplicateFileAction ImportFileAction
		{
			get
			{
				return importFileAction;
			}

			// Passed unchanged to ImportConfiguration to say how files that already exist are
			// treated.
			set
			{
				SetProperty(ref importFileAction, value, "ImportFileAction");
			}
		}

		public string ImportFileBundleName
		{
			get
			{
				return importFileBundleName;
			}

			private set
			{
				SetProperty(ref importFileBundleName, value, "ImportFileBundleName");
			}
		}

		public bool IsAlarmsExportChecked
		{
			get
			{
				return isAlarmsExportChecked;
			}

			set
			{
				SetProperty(ref isAlarmsExportChecked, value, "IsAlarmsExportChecked");
			}
		}

		public bool IsAlarmsImportChecked
		{
			get
			{
				return isAlarmsImportChecked;
			}

			set
			{
				SetProperty(ref isAlarmsImportChecked, value, "IsAlarmsImportChecked");
				// IsAnyFileSelected has no field of its own, so each import check setter raises
				// its change notification after updating.
				NotifyPropertyChanged("IsAnyFileSelected");
			}
		}

		public bool IsAlarmsSourceFilesIncluded
		{
			get
			{
				return isAlarmsSourceFilesIncluded;
			}

			set
			{
				SetProperty(ref isAlarmsSourceFilesIncluded, value, "IsAlarmsSourceFilesIncluded");
				// Setting a source-file flag also sets the matching import check, here and in the
				// five other such setters, so a category found in the package starts ticked and a
				// missing one is cleared.
				IsAlarmsImportChecked = value;
			}
		}

		public bool IsAnyFileSelected
		{
			get
			{
				// True when at least one of the six import categories is ticked.
				return IsAlarmsImportChecked || IsBitConfigImportChecked || IsCircuitsImportChecked || IsConstantsImportChecked || IsFunctionsImportChecked || IsPCU8DImportChecked;
			}
		}

		public bool IsBitConfigExportChecked
		{
			get
			{
				return isBitConfigExportChecked;
			}

			set
			{
				SetProperty(ref isBitConfigExportChecked, value, "IsBitConfigExportChecked");
			}
		}

		public bool IsBitConfigImportChecked
		{
			get
			{
				return isBitConfigImportChecked;
			}

			set
			{
				SetProperty(ref isBitConfigImportChecked, value, "IsBitConfigImportChecked");
				NotifyPropertyChanged("IsAnyFileSelected");
			}
		}

		public bool IsBitConfigSourceFilesIncluded
		{
			get
			{
				return isBitConfigSourceFilesIncluded;
			}

			set
			{
				SetProperty(ref isBitConfigSourceFilesIncluded, value, "IsBitConfigSourceFilesIncluded");
				IsBitConfigImportChecked = value;
			}
		}

		public bool IsBundleSelected
		{
			get
			{
				return isBundleSelected;
			}

			set
			{
				SetProperty(ref isBundleSelected, value, "IsBundleSelected");
			}
		}

		public bool IsCircuitsExportChecked
		{
			get
			{
				return isCircuitsExportChecked;
			}

			set
			{
				SetProperty(ref isCircuitsExportChecked, value, "IsCircuitsExportChecked");
			}
		}

		public bool IsCircuitsImportChecked
		{
			get
			{
				return isCircuitsImportChecked;
			}

			set
			{
				SetProperty(ref isCircuitsImportChecked, value, "IsCircuitsImportChecked");
				NotifyPropertyChanged("IsAnyFileSelected");
			}
		}

		public bool IsCircuitSourceFilesIncluded
		{
			get
			{
				return isCircuitSourceFilesIncluded;
			}

			set
			{
				SetProperty(ref isCircuitSourceFilesIncluded, value, "IsCircuitSourceFilesIncluded");
				IsCircuitsImportChecked = value;
			}
		}

		public bool IsConstantsExportChecked
		{
			get
			{
				return isConstantsExportChecked;
			}

			set
			{
				SetProperty(ref isConstantsExportChecked, value, "IsConstantsExportChecked");
			}
		}

		public bool IsConstantsImportChecked
		{
			get
			{
				return isConstantsImportChecked;
			}

			set
			{
				SetProperty(ref isConstantsImportChecked, value, "IsConstantsImportChecked");
				NotifyPropertyChanged("IsAnyFileSelected");
			}
		}

		public bool IsConstantSourceFilesIncluded
		{
			get
			{
				return isConstantSourceFilesIncluded;
			}

			set
			{
				SetProperty(ref isConstantSourceFilesIncluded, value, "IsConstantSourceFilesIncluded");
				IsConstantsImportChecked = value;
			}
		}

		public bool IsExportFolderSelected
		{
			get
			{
				return isExportFolderSelected;
			}

			set
			{
				SetProperty(ref isExportFolderSelected, value, "IsExportFolderSelected");
			}
		}

		public bool IsFunctionsExportChecked
		{
			get
			{
				return isFunctionsExportChecked;
			}

			set
			{
				SetProperty(ref isFunctionsExportChecked, value, "IsFunctionsExportChecked");
			}
		}

		public bool IsFunctionsImportChecked
		{
			get
			{
				return isFunctionsImportChecked;
			}

			set
			{
				SetProperty(ref isFunctionsImportChecked, value, "IsFunctionsImportChecked");
				NotifyPropertyChanged("IsAnyFileSelected");
			}
		}

		public bool IsFunctionSourceFilesIncluded
		{
			get
			{
				return isFunctionSourceFilesIncluded;
			}

			set
			{
				SetProperty(ref isFunctionSourceFilesIncluded, value, "IsFunctionSourceFilesIncluded");
				IsFunctionsImportChecked = value;
			}
		}

		public bool IsPCU8DExportChecked
		{
			get
			{
				return isPCU8DExportChecked;
			}

			set
			{
				SetProperty(ref isPCU8DExportChecked, value, "IsPCU8DExportChecked");
			}
		}

		public bool IsPCU8DImportChecked
		{
			get
			{
				return isPCU8DImportChecked;
			}

			set
			{
				SetProperty(ref isPCU8DImportChecked, value, "IsPCU8DImportChecked");
				NotifyPropertyChanged("IsAnyFileSelected");
			}
		}

		public bool IsPCU8DSourceFilesIncluded
		{
			get
			{
				return isPCU8DSourceFilesIncluded;
			}

			set
			{
				SetProperty(ref isPCU8DSourceFilesIncluded, value, "IsPCU8DSourceFilesIncluded");
				IsPCU8DImportChecked = value;
			}
		}

		public bool IsProfileSelected
		{
			get
			{
				return isProfileSelected;
			}

			set
			{
				SetProperty(ref isProfileSelected, value, "IsProfileSelected");
			}
		}

		public bool ProfileNameValid
		{
			get
			{
				return profileNameValid;
			}

			set
			{
				SetProperty(ref profileNameValid, value, "ProfileNameValid");
			}
		}

		public string SelectedProfileToImport
		{
			get
			{
				// The stored value may carry a " - " suffix; the getter returns only the text
				// before the first " - ". Example: "Track - Default" reads back as "Track", while
				// "Track" is returned unchanged and null stays null.
				if (!string.IsNullOrEmpty(selectedProfileToImport) && selectedProfileToImport.Contains(" - "))
				{
					var separatorIndex = selectedProfileToImport.IndexOf(" - ", StringComparison.Ordinal);
					return selectedProfileToImport.Substring(0, separatorIndex);
				}

				return selectedProfileToImport;
			}

			set
			{
				// The raw value is stored, but the queries below read the getter, so they receive
				// the stripped profile name.
				SetProperty(ref selectedProfileToImport, value, "SelectedProfileToImport");
				IsProfileSelected = !string.IsNullOrEmpty(value);

				if (IsProfileSelected)
				{
					// Each query asks whether the extracted package holds that category for this
					// profile; the answer also ticks or clears the matching import check.
					IsFunctionSourceFilesIncluded = importExportService.IsSourceFileIncluded(lastImportedConfigPackageLocation, SelectedProfileToImport, "Functions");
					IsConstantSourceFilesIncluded = importExportService.IsSourceFileIncluded(lastImportedConfigPackageLocation, SelectedProfileToImport, "Constants");
					IsCircuitSourceFilesIncluded = importExportService.IsSourceFileIncluded(lastImportedConfigPackageLocation, SelectedProfileToImport, "Circuits");
					IsAlarmsSourceFilesIncluded = importExportService.IsSourceFileIncluded(lastImportedConfigPackageLocation, SelectedProfileToImport, "Alarms");
					IsBitConfigSourceFilesIncluded = importExportService.IsSourceFileIncluded(lastImportedConfigPackageLocation, SelectedProfileToImport, "BitConfig");
					IsPCU8DSourceFilesIncluded = importExportService.IsSourceFileIncluded(lastImportedConfigPackageLocation, SelectedProfileToImport, "PCU8D");
					// The import tree is rebuilt from the profile's configuration XML;
					// XDocument.Parse throws on malformed text, and nothing here catches it.
					BuildTree(XDocument.Parse(importExportService.GetConfigurationForProfile(SelectedProfileToImport)), false);
					return;
				}

				// Clearing the selection resets all six source flags and, through their setters,
				// all six import checks.
				IsFunctionSourceFilesIncluded = false;
				IsConstantSourceFilesIncluded = false;
				IsCircuitSourceFilesIncluded = false;
				IsAlarmsSourceFilesIncluded = false;
				IsBitConfigSourceFilesIncluded = false;
				IsPCU8DSourceFilesIncluded = false;
			}
		}

		public ICommand SelectExportFolderCommand { get; set; }

		public ICommand SelectImportBundleCommand { get; set; }

		/// <summary>
		/// Adds a node for each child element, recursing into elements that have child elements.
		/// isSettingsFilterable sets IsVisible on the nodes made at this level, while the next
		/// level's flag comes from IsSubNodeFilterable of the group element. Elements with neither
		/// child elements nor attributes produce no node.
		/// </summary>
		private void BuildNodes(ISettingItemViewModel node, XElement element, bool isSettingsFilterable)
		{
			// Text, comments and other non-element nodes are dropped, so only XElements are
			// visited.
			var childElements = element.Nodes()
				.Where(child => child.NodeType == XmlNodeType.Element)
				.Select(child => child as XElement);

			foreach (var childElement in childElements)
			{
				if (childElement.Elements().Any())
				{
					// Only Database_Connection and Recorder groups with attributes get their first
					// attribute value appended, which tells groups of the same name apart.
					// Example: Database_Connection with first attribute "Main" becomes
					// "Database_Connection_-_Main", shown by SettingName as "Database Connection -
					// Main".
					var isNamedGroup = (childElement.Name == "Database_Connection" || childElement.Name == "Recorder") && childElement.HasAttributes;
					var subNode = new SettingItemViewModel
					{
						IsSelected = true,
						IsVisible = isSettingsFilterable,
						IsExpanded = false,
						SettingName = childElement.Name + (isNamedGroup ? "_-_" + childElement.FirstAttribute.Value : string.Empty)
					};

					node.AddNode(subNode);
					BuildNodes(subNode, childElement, IsSubNodeFilterable(childElement));
				}
				else if (childElement.Attributes().Any())
				{
					// A leaf is named from the element name and its first attribute value.
					// Example: an element Port with first attribute value "80" becomes "Port -
					// 80".
					node.AddNode(new SettingItemViewModel
					{
						IsSelected = true,
						IsVisible = isSettingsFilterable,
						IsExpanded = false,
						SettingName = childElement.Name + " - " + childElement.Attributes().First().Value
					});
				}
			}
		}

		private void BuildTree(XDocument doc, bool isExport)
		{
			if (isExport)
			{
				ExportedSettingItemsViewModels.Clear();
			}
			else
			{
				ImportedSettingItemsViewModels.Clear();
			}

			// The root node is hidden and expanded; its name requires the document root to carry
			// at least one attribute, since FirstAttribute is read without a check.
			var rootNode = new SettingItemViewModel
			{
				IsSelected = true,
				IsVisible = false,
				IsExpanded = true,
				SettingName = doc.Root.Name.LocalName + " - " + doc.Root.FirstAttribute.Value
			};

			if (isExport)
			{
				ExportedSettingItemsViewModels.Add(rootNode);
			}
			else
			{
				ImportedSettingItemsViewModels.Add(rootNode);
			}

			// The root's direct children are always visible; filtering only applies further down
			// through IsSubNodeFilterable.
			BuildNodes(rootNode, doc.Root, true);

			if (isExport)
			{
				NotifyPropertyChanged("ExportedSettingItemsView");
				return;
			}

			NotifyPropertyChanged("ImportedSettingItemsView");
		}

		private bool CanExecuteExport()
		{
			return ProfileNameValid;
		}

		private bool CanExecuteImport()
		{
			// Import needs both a successfully extracted bundle and a non-empty profile selection.
			return IsBundleSelected && IsProfileSelected;
		}

		private ICollectionView CreateExportedSettingItemsView()
		{
			return new ListCollectionView(ExportedSettingItemsViewModels);
		}

		private ICollectionView CreateImportedSettingItemsView()
		{
			return new ListCollectionView(ImportedSettingItemsViewModels);
		}

		/// <summary>
		/// Marks busy, sets the folder flag from a new thread, then builds the export tree from the
		/// current configuration (profile null) on the dispatcher, as WPF requires a bound
		/// ObservableCollection to be changed on the UI thread; IsBusy is cleared there after the
		/// build.
		/// </summary>
		private void ExecuteSelectExportFolderCommand()
		{
			IsBusy = true;
			schedulerProvider.NewThread.Schedule(() =>
			{
				IsExportFolderSelected = true;
				schedulerProvider.Dispatcher.Schedule(() =>
				{
					BuildTree(XDocument.Parse(importExportService.GetConfigurationForProfile(null)), true);
					IsBusy = false;
				});
			});
		}

		private void ExecuteSelectImportBundleCommand()
		{
			// Bundle state is reset before the dialog, so a cancelled or failed selection leaves
			// import disabled and clears the previous profile and its source flags.
			IsBundleSelected = false;
			SelectedProfileToImport = null;
			// The open dialog starts in the last export folder, which is still null until an
			// export has chosen a file.
			ImportFileBundleName = dialogProvider.ShowOpenFileDialog(Resources.ImportFileFilter, ExportFolderLocation);

			if (string.IsNullOrEmpty(ImportFileBundleName))
			{
				return;
			}

			try
			{
				// Extraction comes first because its returned folder is what later profile
				// selections query. Any exception from extraction or profile listing is logged,
				// reported to the user, and leaves IsBundleSelected false.
				lastImportedConfigPackageLocation = importExportService.ExtractConfigurationPackage(ImportFileBundleName, false);
				AvailableProfiles = importExportService.GetProfilesIncludedInPackage(ImportFileBundleName).ToList();
			}
			catch (Exception ex)
			{
				logger.Error("Error importing ATLAS configuration bundle.", ex);
				dialogProvider.ShowErrorMessageBox("The selected import file cannot be processed. Please see the log file for details.", null, null, false);
				return;
			}

			IsBundleSelected = true;
		}

		/// <summary>
		/// Walks the tree depth first and collects the names of unselected nodes; an unselected
		/// node's descendants are not visited, since its name stands for the whole branch. Example:
		/// a selected root with unselected child A and selected child B holding unselected leaf C
		/// gives ["A", "C"].
		/// </summary>
		private IReadOnlyList<string> GetExcludedItems(IEnumerable<ISettingItemViewModel> settings)
		{
			var excludedItems = new List<string>();

			foreach (var setting in settings)
			{
				if (!setting.IsSelected)
				{
					excludedItems.Add(setting.SettingName);
				}
				else
				{
					excludedItems.AddRange(GetExcludedItems(setting.SettingItemsViewModels));
				}
			}

			return excludedItems;
		}

		private void HandleExecuteExportCommand()
		{
			var replaceProfile = false;
			// With no known export folder the save dialog opens in the ATLAS root under My
			// Documents, with a default file name; cancelling returns before any state changes.
			var exportFileName = dialogProvider.ShowSaveFileDialog(
				Resources.ImportFileFilter,
				string.IsNullOrEmpty(ExportFolderLocation) ? atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder : ExportFolderLocation,
				"Atlas10Configuration.acgx");

			if (string.IsNullOrEmpty(exportFileName))
			{
				return;
			}

			// The chosen folder is kept so the next save and open dialogs start there.
			ExportFolderLocation = fileSystemProvider.GetDirectoryName(exportFileName);

			IReadOnlyList<string> existingProfiles;
			// If the profile already exists in the target file, the user sees the existing names
			// and can stop (No) or replace (Yes); replaceProfile tells ExportConfiguration to
			// overwrite.
			if (importExportService.ProfileExists(exportFileName, ExportProfileName, out existingProfiles))
			{
				// Each existing name is followed by a newline and a tab. Example: ["A", "B"] gives
				// "A\n \tB\n \t".
				var profileList = existingProfiles.Aggregate(string.Empty, (current, profile) => current + profile + "\n \t");

				if (dialogProvider.ShowYesNoMessageBox(
						"The selected profile name already exists. Existing profiles: \n \n \t " + profileList + " \n Select 'No' to change the profile name, or 'Yes' to replace the profile.",
						null) != DialogResult.Yes)
				{
					return;
				}

				replaceProfile = true;
			}

			IsBusy = true;
			// The exclusion list is taken on the calling thread before the background work starts,
			// so later changes to the tree do not affect this export.
			var excludedItems = GetExcludedItems(ExportedSettingItemsViewModels);

			// The export runs on a new thread; IsBusy is cleared from there, and the result
			// message is scheduled on the dispatcher.
			schedulerProvider.NewThread.Schedule(() =>
			{
				var exported = importExportService.ExportConfiguration(
					exportFileName,
					ExportProfileName,
					IsFunctionsExportChecked,
					IsConstantsExportChecked,
					IsCircuitsExportChecked,
					IsPCU8DExportChecked,
					IsBitConfigExportChecked,
					IsAlarmsExportChecked,
					replaceProfile,
					excludedItems);
				IsBusy = false;

				if (exported)
				{
					schedulerProvider.Dispatcher.Schedule(() =>
					{
						dialogProvider.ShowOkMessageBox("Current configuration successfully exported to " + exportFileName + ".", null);
					});
					return;
				}

				schedulerProvider.Dispatcher.Schedule(() =>
				{
					dialogProvider.ShowOkMessageBox("An error occurred whilst exporting this configuration. Please check the log file for details.", null);
				});
			});
		}

		private void HandleExecuteImportCommand()
		{
			// The import goes ahead only if the user answers Yes.
			if (dialogProvider.ShowYesNoMessageBox(
					"It is recommended that you close any workbooks that may be open, as well as any open windows before importing this configuration. Do you want to continue?",
					null) != DialogResult.Yes)
			{
				return;
			}

			IsBusy = true;

			schedulerProvider.NewThread.Schedule(() =>
			{
				var message = "Profile " + SelectedProfileToImport + " successfully imported. Please restart ATLAS to use the updated configurations.";

				// Importing the "Backup" profile itself skips the safety backup.
				if (SelectedProfileToImport != "Backup")
				{
					var rootFolder = atlasEnvironmentInfoProvider.MyDocumentsAtlasRootFolder;
					// DateTime.Now.ToFileTime() is a count of 100-nanosecond ticks, which gives
					// each backup its own file name in the ATLAS root folder.
					var backupFileName = Path.Combine(rootFolder, $"A10ConfigBackup_{DateTime.Now.ToFileTime()}.acgx");
					// The backup uses the export check boxes, not the import ones, and excludes
					// nothing; if it fails, the import does not go ahead.
					var backedUp = importExportService.ExportConfiguration(
						backupFileName,
						"Backup",
						IsFunctionsExportChecked,
						IsConstantsExportChecked,
						IsCircuitsExportChecked,
						IsPCU8DExportChecked,
						IsBitConfigExportChecked,
						IsAlarmsExportChecked,
						false,
						new List<string>());
					if (!backedUp)
					{
						IsBusy = false;
						schedulerProvider.Dispatcher.Schedule(() =>
						{
							dialogProvider.ShowOkMessageBox("An error occurred whilst backing up the current configuration, so the profile was not imported. Please check the log file for details.", null);
						});
						return;
					}

					// After a successful backup the success message also gives the backup path.
					message = $"Profile {SelectedProfileToImport} successfully imported. Please restart ATLAS to use the updated configurations. \n\nA backup of your previous configuration has been saved to {backupFileName}.";
				}

				// Exclusions come from the import tree; ImportFileAction decides how files that
				// already exist are treated.
				var excludedItems = GetExcludedItems(ImportedSettingItemsViewModels);
				importExportService.ImportConfiguration(
					SelectedProfileToImport,
					IsFunctionsImportChecked,
					IsConstantsImportChecked,
					IsCircuitsImportChecked,
					IsPCU8DImportChecked,
					IsBitConfigImportChecked,
					IsAlarmsImportChecked,
					excludedItems,
					ImportFileAction);
				IsBusy = false;

				schedulerProvider.Dispatcher.Schedule(() =>
				{
					dialogProvider.ShowOkMessageBox(message, null);
				});
			});
		}

		/// <summary>
		/// The Filterable attribute sets the visibility of a group's children; no attributes or no
		/// Filterable attribute means true. bool.Parse accepts "true" or "false" in any case and
		/// throws FormatException for anything else, which is not caught here.
		/// </summary>
		private bool IsSubNodeFilterable(XElement childElement)
		{
			if (!childElement.HasAttributes)
			{
				return true;
			}

			var filterableAttribute = childElement.Attribute("Filterable");
			if (filterableAttribute == null)
			{
				return true;
			}

			return bool.Parse(filterableAttribute.Value);
		}

		/// <summary>
		/// Null or empty fails; otherwise every character must pass char.IsLetterOrDigit, so
		/// spaces, underscores and punctuation are rejected while non-ASCII letters pass.
		/// </summary>
		private bool IsValidProfilename(string testName)
		{
			if (!string.IsNullOrEmpty(testName))
			{
				return testName.All(char.IsLetterOrDigit);
			}

			return false;
		}
	}
}
