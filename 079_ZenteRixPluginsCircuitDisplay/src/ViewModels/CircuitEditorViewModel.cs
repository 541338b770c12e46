namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using ZenteRix.Api;
    using ZenteRix.Api.Core.Presentation;
    using ZenteRix.Api.Presentation.Commands;
    using ZenteRix.Api.Presentation.Dialogs;
    using ZenteRix.Plugins.Circuit.Common;
    using ZenteRix.Plugins.CircuitDisplay.Services;
    using ZenteRix.Platform.Presentation.Wpf.Interfaces.Page;
    using ZenteRix.Platform.Properties;
    using ZenteRix.Api.Model;

    /// <summary>
    /// Defines the <see cref="CircuitEditorViewModel" /> <see cref="BindableBase" />.
    /// </summary>
    internal sealed class CircuitEditorViewModel : BindableBase
    {
        #region Private Constants

        /// <summary>
        /// Defines the TitleFormatter.
        /// </summary>
        private const string TitleFormatter = "{0} - {1} [{2}]";

        #endregion

        #region Private Fields

        /// <summary>
        /// Defines the circuitService.
        /// </summary>
        private readonly ICircuitService circuitService;

        /// <summary>
        /// Defines the dialogProvider.
        /// </summary>
        private readonly IDialogProvider dialogProvider;

        /// <summary>
        /// Defines the fileService.
        /// </summary>
        private readonly IFileService fileService;

        /// <summary>
        /// Defines the fileSystemProvider.
        /// </summary>
        private readonly IFileSystemProvider fileSystemProvider;

        /// <summary>
        /// Defines the loadLegacyCircuitService.
        /// </summary>
        private readonly ILoadLegacyCircuitService loadLegacyCircuitService;
        private readonly IPageService pageService;

        /// <summary>
        /// Defines the persistenceService.
        /// </summary>
        private readonly IDataContractPersistenceService persistenceService;

        /// <summary>
        /// Defines the model.
        /// </summary>
        private CircuitData model;

        /// <summary>
        /// Defines the newVersionSaved.
        /// </summary>
        private bool newVersionSaved;

        #endregion

        #region Constructors

        private const string CircuitDisplayType = "CircuitDisplay";
        private const string CircuitFileProperty = "CircuitFile";

        /// <summary>
        /// Initialises a new instance of the <see cref="CircuitEditorViewModel"/> class.
        /// </summary>
        /// <param name="circuitService">The circuitService<see cref="ICircuitService"/>.</param>
        /// <param name="dialogProvider">The dialogProvider<see cref="IDialogProvider"/>.</param>
        /// <param name="fileSystemProvider">The fileSystemProvider<see cref="IFileSystemProvider"/>.</param>
        /// <param name="loadLegacyCircuitService">The loadLegacyCircuitService<see cref="ILoadLegacyCircuitService"/>.</param>
        /// <param name="persistenceService">The persistenceService<see cref="IDataContractPersistenceService"/>.</param>
        /// <param name="fileService">The fileService<see cref="IFileService"/>.</param>
        /// <param name="circuitData">The circuitData<see cref="CircuitData"/>.</param>
        public CircuitEditorViewModel(
            ICircuitService circuitService,
            IDialogProvider dialogProvider,
            IFileSystemProvider fileSystemProvider,
            ILoadLegacyCircuitService loadLegacyCircuitService,
            IDataContractPersistenceService persistenceService,
            IFileService fileService,
            CircuitData circuitData,
            IPageService pageService)
        {
            this.circuitService = circuitService;
            this.persistenceService = persistenceService;
            this.fileService = fileService;
            this.dialogProvider = dialogProvider;
            this.fileSystemProvider = fileSystemProvider;
            this.loadLegacyCircuitService = loadLegacyCircuitService;
            this.pageService = pageService;

            this.OpenCommand = new DelegateCommand(this.Open);
            // Save and SaveAs are only enabled once a model is loaded, so both may dereference
            // this.model without a null check.
            this.SaveCommand = new DelegateCommand(this.Save, () => this.model != null);
            this.SaveAsCommand = new DelegateCommand(this.SaveAs, () => this.model != null);
            if (circuitData != null)
            {
                // newVersionSaved is true only when the file is already in the newer format; while
                // it is false, Save routes through SaveAs rather than overwrite an existing
                // newer-format file of the same name.
                this.newVersionSaved = !CircuitConstants.IsLegacyFileFormat(this.fileSystemProvider, circuitData);
                this.Initialise(circuitData);
            }
            else
            {
                // With no circuit supplied, the editor opens the file named by the CircuitFile
                // property of the first CircuitDisplay found on any page; if none exists the
                // editor starts empty and Save and SaveAs stay disabled.
                var foundModelProperty = this.pageService.GetAllPages().SelectMany(p => p.Displays.Where(d => d.DisplayType == CircuitDisplayType)).FirstOrDefault()?.GetProperty(CircuitFileProperty);
                if (foundModelProperty != null)
                {
                    // CurrentValue is assumed non-null here; a null value would throw before any
                    // load is attempted.
                    this.LoadCircuitFromFilePath(foundModelProperty.CurrentValue.ToString());
                }
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the AutoGenerateCircuitViewModel.
        /// </summary>
        public AutoGenerateCircuitViewModel AutoGenerateCircuitViewModel { get; private set; }

        /// <summary>
        /// Gets the CircuitViewModel.
        /// </summary>
        public CircuitViewModel CircuitViewModel { get; private set; }

        /// <summary>
        /// Gets the OpenCommand.
        /// </summary>
        public ICommand OpenCommand { get; private set; }

        /// <summary>
        /// Gets the SaveAsCommand.
        /// </summary>
        public ICommand SaveAsCommand { get; private set; }

        /// <summary>
        /// Gets the SaveCommand.
        /// </summary>
        public ICommand SaveCommand { get; private set; }

        /// <summary>
        /// Gets the SectorsViewModel.
        /// </summary>
        public SectorsViewModel SectorsViewModel { get; private set; }

        /// <summary>
        /// Gets the SegmentsViewModel.
        /// </summary>
        public SegmentsViewModel SegmentsViewModel { get; private set; }

        /// <summary>
        /// Gets the size.
        /// </summary>
        public Size Size { get; private set; }

        /// <summary>
        /// Gets the Title.
        /// </summary>
        public string Title
        {
            get
            {
                if (this.model == null)
                {
                    return Properties.Resources.CircuitEditorTitle;
                }

                // Example: with a circuit named "Monza" loaded from "C:\c\monza.cktx" the title
                // reads "<editor title> - Monza [monza.cktx]".
                return string.Format(
                    CircuitEditorViewModel.TitleFormatter,
                    Properties.Resources.CircuitEditorTitle,
                    model.DisplayName,
                    Path.GetFileName(this.model.File));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The Initialise.
        /// </summary>
        /// <param name="circuitData">The circuitData<see cref="CircuitData"/>.</param>
        private void Initialise(CircuitData circuitData)
        {
            this.model = circuitData;

            // One provider is shared by the sector and segment view models so both measure
            // positions against the same circuit geometry and size.
            var circuitDataProvider = new CircuitDataProvider(this.model.Circuit);

            this.Size = circuitDataProvider.Size;

            this.CircuitViewModel = new CircuitViewModel(this.model.Circuit);
            // The title shows the circuit name, so a name change must raise Title as well.
            this.CircuitViewModel.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(CircuitViewModel.Name))
                    {
                        this.OnPropertyChanged(nameof(this.Title));
                    }
                };

            this.SectorsViewModel = new SectorsViewModel(circuitDataProvider, true);
            this.SegmentsViewModel = new SegmentsViewModel(circuitDataProvider, true);
            // The stored main straight is pushed into the segments view model before subscribing,
            // so this initial value does not echo back through MainStraightChanged.
            this.SegmentsViewModel.UpdateMainStraight(this.model.Circuit.MainStraightStart, this.model.Circuit.MainStraightEnd);
            this.SegmentsViewModel.MainStraightChanged += this.MainStraightChanged;

            // An empty property name tells WPF bindings that every property changed, which
            // refreshes all the child view models replaced above in one go.
            this.OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// The LoadCircuitFromFilePath.
        /// </summary>
        /// <param name="filePath">The filePath<see cref="string"/>.</param>
        private void LoadCircuitFromFilePath(string filePath)
        {
            // A file that exists but that the service does not hold (it answers with the Auto
            // circuit) is loaded from the file itself, legacy or newer format; if that fails the
            // current model is left untouched.
            var circuit = this.circuitService.GetCircuitByFile(filePath);
            if (circuit == null || (circuit.IsAuto && this.fileSystemProvider.FileExists(filePath)))
            {
                var legacyCircuit = this.circuitService.LoadCircuit(filePath);
                if (legacyCircuit == null)
                {
                    return;
                }

                circuit = new CircuitData(this.fileSystemProvider, filePath, legacyCircuit);
            }

            this.newVersionSaved = !CircuitConstants.IsLegacyFileFormat(this.fileSystemProvider, circuit);
            this.Initialise(circuit);
        }

        /// <summary>
        /// The MainStraightChanged.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="MainStraightChangedEventArgs"/>.</param>
        private void MainStraightChanged(object sender, MainStraightChangedEventArgs e)
        {
            if (sender is SegmentsViewModel)
            {
                if (e == null)
                {
                    // A null argument clears the main straight, stored as start and end both zero.
                    this.CircuitViewModel.MainStraightStart = 0;
                    this.CircuitViewModel.MainStraightEnd = 0;
                }
                else
                {
                    this.CircuitViewModel.MainStraightStart = e.Start;
                    // An end of zero or less means the straight runs to the end of the lap, so the
                    // circuit length is used; e.g. start 4800 and end 0 on a 5000 m circuit gives
                    // 4800 to 5000.
                    this.CircuitViewModel.MainStraightEnd = this.CircuitViewModel.Length;
                    if (e.End > 0)
                    {
                        this.CircuitViewModel.MainStraightEnd = e.End;
                    }
                }
            }
        }

        /// <summary>
        /// The Open.
        /// </summary>
        private void Open()
        {
            var filePath = this.dialogProvider.ShowOpenFileDialog(PlatformResources.LegacyCircuitDialogFilter, this.circuitService.CircuitsLocation);

            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            this.LoadCircuitFromFilePath(filePath);
        }

        /// <summary>
        /// The Save.
        /// </summary>
        private void Save()
        {
            var filePath = this.model.File;
            var isLegacy = false;
            if (CircuitConstants.IsLegacyFileFormat(this.fileSystemProvider, filePath))
            {
                isLegacy = true;
                // A legacy file is never overwritten; the save goes to a file with the same name
                // and a .cktx extension beside it.
                filePath = Path.ChangeExtension(this.model.File, ".cktx");
            }

            // If a .cktx file already exists at that path and this model has not yet been saved in
            // the newer format, the user is asked for a name instead of overwriting it silently.
            if (!this.newVersionSaved && this.fileService.Exists(filePath))
            {
                this.SaveAs();
            }
            else
            {
                this.Save(filePath, this.model.Circuit);
                if (isLegacy)
                {
                    // If saved circuit was a loaded legacy circuit, then set model to be the new object
                    this.model = new CircuitData(this.fileSystemProvider, filePath, this.model.Circuit);
                    this.OnPropertyChanged(nameof(this.Title));
                }
            }
        }

        /// <summary>
        /// The Save.
        /// </summary>
        /// <param name="path">The path<see cref="string"/>.</param>
        /// <param name="circuit">The circuit<see cref="Circuit.Common.Circuit"/>.</param>
        private void Save(string path, Plugins.Circuit.Common.Circuit circuit)
        {
            if (this.circuitService.Save(path, circuit))
            {
                // The flag is set only on success, so a failed save keeps the overwrite protection
                // in Save.
                this.newVersionSaved = true;
            }
        }

        /// <summary>
        /// The SaveAs.
        /// </summary>
        private void SaveAs()
        {
            var filePath = this.dialogProvider.ShowSaveFileDialog(Properties.Resources.CircuitDialogFilter, this.circuitService.CircuitsLocation, Path.GetFileNameWithoutExtension(this.model.File));

            if (!string.IsNullOrEmpty(filePath))
            {
                // The saved copy is a clone so the circuit still bound to the old file is not
                // changed by the new identity.
                var circuitClone = (Plugins.Circuit.Common.Circuit)this.model.Circuit.Clone();
                if (!CircuitConstants.IsLegacyFileFormat(this.fileSystemProvider, this.model))
                {
                    // A newer-format circuit gets a fresh Id so the copy and the original are
                    // distinct circuits; a legacy circuit keeps its Id.
                    circuitClone.Id = Guid.NewGuid();
                }

                this.Save(filePath, circuitClone);
                // After SaveAs the editor works on the new file and the clone, rebuilding every
                // child view model.
                this.Initialise(new CircuitData(this.fileSystemProvider, filePath, circuitClone));
            }
        }

        #endregion
    }
}
