/*
 * A WPF window that answers the IWindow and IView interfaces by forwarding each explicit member to
 * its inherited Window member, together with the view model behind it. The view model keeps an
 * observable list of item view models, each wrapping a best-fit line parameter set. Add and
 * Properties open a BestFitLineParameterSetDialog from the view factory as a modal child, and a
 * new item joins the list only if its view model is dirty once the child closes. Apply and Close
 * commit each item, clone its model and hand the list to the injected update command. Cancel
 * closes without calling that command, so list changes made since the last Apply are not passed
 * on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;
using ZenteRix.Plugins.Scatterplot.Properties;
using ZenteRix.Plugins.Scatterplot.Scatterplot.BestFitLines;

namespace ZenteRix.Plugins.Scatterplot.Dialogs
{
    /// <summary>
    /// Interaction logic for BestFitLinesEditorDialog.xaml
    /// </summary>
    public partial class BestFitLinesEditorDialog : IBestFitLinesEditorDialog, IWindow
    {
        public BestFitLinesEditorDialog()
        {
            InitializeComponent();
        }

        public Action ClosedAction { get; set; }

        public Action LoadedAction { get; set; }

        #region IWindow interface

        /// <summary>
        /// Handlers are attached to the Window's own Closed event, so they run whenever WPF closes
        /// this window.
        /// </summary>
        event EventHandler IWindow.Closed
        {
            // Workaround to get around type incompatibility
            add { Closed += value; }
            remove { Closed -= value; }
        }
        
        System.Windows.Threading.Dispatcher IWindow.Dispatcher => Dispatcher;

        /// <summary>
        /// This and the following explicit members forward to the same-named Window properties, so
        /// setting size, position or state through IWindow changes the real window.
        /// </summary>
        double IWindow.Height
        {
            get => Height;
            set => Height = value;
        }

        double IWindow.Left
        {
            get => Left;
            set => Left = value;
        }

        Window IWindow.Owner
        {
            get => Owner;
            set => Owner = value;
        }

        string IWindow.Title => Title;

        double IWindow.Top
        {
            get => Top;
            set => Top = value;
        }

        double IWindow.Width
        {
            get => Width;
            set => Width = value;
        }

        WindowState IWindow.WindowState
        {
            get => WindowState;
            set => WindowState = value;
        }

        bool IWindow.Activate()
        {
            return Activate();
        }

        void IWindow.Close()
        {
            Close();
        }

        void IWindow.Show()
        {
            Show();
        }

        /// <summary>
        /// Blocks until the window closes and returns Window.ShowDialog's result.
        /// </summary>
        bool? IWindow.ShowDialog()
        {
            return ShowDialog();
        }
        #endregion

        #region IView interface

        /// <summary>
        /// Forwards to the element's DataContext, so assigning through IView sets what the XAML
        /// bindings resolve against.
        /// </summary>
        object IView.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }
        #endregion
    }

    /// <summary>
    /// View Model representing <see cref="BestFitLinesEditorDialog" /> view.
    /// </summary>
    internal sealed class BestFitLinesEditorDialogViewModel : BindableBase, IBestFitLinesEditorDialogViewModel
    {
        private readonly IDialogProvider dialogProvider;
        private readonly ISignalBus signalBus;
        /// <summary>
        /// Receives the committed, cloned list, and runs only when its CanExecute accepts that
        /// list.
        /// </summary>
        private readonly DelegateCommand<List<IBestFitLineParameterSet>> updateBestFitLineParameterSetCollectionCommand;
        /// <summary>
        /// Handed to every item view model, so each line can fetch coefficients for a display set
        /// identifier.
        /// </summary>
        private readonly DelegateCommand<Guid> getCurrentDataSetBestfitLineCoefficients;
        private readonly IViewFactory viewFactory;
        private readonly IViewService viewService;

        /// <summary>
        /// Constructor
        /// </summary>
        public BestFitLinesEditorDialogViewModel(IViewService viewService,
            IDialogProvider dialogProvider,
            ISignalBus signalBus,
            IViewFactory viewFactory,
            IEnumerable<IBestFitLineParameterSet> bestFitLineParameterSets,
            IReadOnlyList<IScatterplotDisplaySet> displaySets,
            DelegateCommand<List<IBestFitLineParameterSet>> updateBestFitLineParameterSetCollectionCommand, 
            DelegateCommand<Guid> getCurrentDataSetBestfitLineCoefficients)
        {
            this.viewService = viewService;
            this.dialogProvider = dialogProvider;
            this.signalBus = signalBus;
            this.viewFactory = viewFactory;
            this.updateBestFitLineParameterSetCollectionCommand = updateBestFitLineParameterSetCollectionCommand;
            this.getCurrentDataSetBestfitLineCoefficients = getCurrentDataSetBestfitLineCoefficients;

            DisplaySets = displaySets;
            // Each model is wrapped in an item view model that shares this dialog's providers and
            // display sets; the list keeps the order of the input sequence.
            BestFitLineParameterSets = new(bestFitLineParameterSets.Select(CreateItemViewModel).ToList());

            ApplyButtonCommand = new DelegateCommand(ExecuteApplyButtonCommand);
            CloseButtonCommand = new DelegateCommand(ExecuteCloseButtonCommand);
            CancelButtonCommand = new DelegateCommand(ExecuteCancelButtonCommand);
            AddButtonCommand = new DelegateCommand<IWindow>(ExecuteAddButtonCommand);
            // Remove is enabled only for a non-null selection; Properties needs an array whose
            // first element is non-null, which also rules out a null array.
            RemoveButtonCommand = new DelegateCommand<BestFitLineParameterSetDialogViewModel>(ExecuteRemoveButtonCommand, p => p is not null);
            PropertiesButtonCommand = new DelegateCommand<object[]>(ExecutePropertiesButtonCommand, p => p?[0] is not null);
        }

        #region Command properties

        public ICommand AddButtonCommand { get; }

        public ICommand ApplyButtonCommand { get; }
        
        public ICommand CancelButtonCommand { get; private set; }
        
        public ICommand CloseButtonCommand { get; }
        
        public ICommand PropertiesButtonCommand { get; }
        
        public ICommand RemoveButtonCommand { get; }

        #endregion

        #region IBestFitLinesEditorDialogViewModel implementation

        public ObservableCollection<BestFitLineParameterSetDialogViewModel> BestFitLineParameterSets { get; }

        public IReadOnlyList<IScatterplotDisplaySet> DisplaySets { get; }

        public IBestFitLineParameterSet SelectedBestFitLineParameterSet { get; set; }
        #endregion

        #region Public methods

        /// <summary>
        /// The cast throws InvalidCastException unless the window also implements IWindow; the
        /// points seed the new line's dialog.
        /// </summary>
        public void AddLinearReferenceLineWithCoefficients(Window view, double[] relativePoints)
        {
            ShowBestFitLineParameterSetPropertiesForNew((IWindow)view, relativePoints);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Create a <see cref="BestFitLineParameterSetDialogViewModel" /> from a <see cref="IBestFitLineParameterSet" />.
        /// </summary>
        /// <param name="model">The model object.</param>
        /// <returns>A new <see cref="BestFitLineParameterSetDialogViewModel" />.</returns>
        private BestFitLineParameterSetDialogViewModel CreateItemViewModel(IBestFitLineParameterSet model)
        {
            return new(dialogProvider, signalBus, DisplaySets, model, getCurrentDataSetBestfitLineCoefficients);
        }

        /// <summary>
        /// Method invoked when <see cref="AddButtonCommand" /> is invoked.
        /// </summary>
        /// <param name="window">The window.</param>
        private void ExecuteAddButtonCommand(IWindow window)
        {
            ShowBestFitLineParameterSetPropertiesForNew(window);
        }

        /// <summary>
        /// Method invoked when <see cref="ApplyButtonCommand" /> is invoked.
        /// </summary>
        private void ExecuteApplyButtonCommand()
        {
            UpdateBestFitLineParameterSets();
        }

        /// <summary>
        /// Method invoked when <see cref="CancelButtonCommand" /> is invoked.
        /// </summary>
        private void ExecuteCancelButtonCommand()
        {
            // The predicate matches only this instance, so other open editor dialogs stay open;
            // nothing is committed.
            viewService.CloseOpenViewModels<BestFitLinesEditorDialogViewModel>(p => p == this);
        }

        /// <summary>
        /// Method invoked when <see cref="CloseButtonCommand" /> is pressed.
        /// </summary>
        private void ExecuteCloseButtonCommand()
        {
            // Commit any changes to models
            UpdateBestFitLineParameterSets();

            viewService.CloseOpenViewModels<BestFitLinesEditorDialogViewModel>(p => p == this);
        }

        /// <summary>
        /// Method invoked when <see cref="PropertiesButtonCommand" /> is invoked.
        /// </summary>
        private void ExecutePropertiesButtonCommand(object[] parameter)
        {
            // Element 0 must be an item view model or the cast throws; element 1 becomes the
            // owner, or null if it is not an IWindow.
            var bestFitLineParameterSet = (BestFitLineParameterSetDialogViewModel)parameter[0];
            var owner = parameter[1] as IWindow;
            ShowBestFitLineParameterSetPropertiesForExisting(bestFitLineParameterSet, owner);
        }

        /// <summary>
        /// Method invoked when <see cref="RemoveButtonCommand" /> is pressed.
        /// </summary>
        private void ExecuteRemoveButtonCommand(BestFitLineParameterSetDialogViewModel selectedViewModel)
        {
            var result = dialogProvider.ShowYesNoMessageBox(Resources.RemoveSelectedBestFitLineText, null);
            // Any answer other than Yes keeps the list as it is; a removal only reaches the models
            // on the next Apply or Close.
            if (result == DialogResult.Yes)
            {
                BestFitLineParameterSets.Remove(selectedViewModel);
            }
        }

        private void ShowBestFitLineParameterSetPropertiesForExisting(BestFitLineParameterSetDialogViewModel bestFitLineParameterSet, IWindow owner)
        {
            var bestFitLineParameterSetDialog = viewFactory.CreateView<BestFitLineParameterSetDialog>(Resources.BestFitLineParameterSetDialog, owner);
            if (bestFitLineParameterSetDialog is null)
            {
                return;
            }
            // The existing item view model becomes the child's DataContext, so edits in the child
            // act on the same object shown in this list.
            bestFitLineParameterSetDialog.DataContext = bestFitLineParameterSet;
            // ShowDialog blocks until the child closes, so Activate runs only afterwards.
            bestFitLineParameterSetDialog.ShowDialog();
            bestFitLineParameterSetDialog.Activate();
        }

        private void ShowBestFitLineParameterSetPropertiesForNew(IWindow owner, double[] relativePoints = null)
        {
            var bestFitLineParameterSetDialog = viewFactory.CreateView<BestFitLineParameterSetDialog>(Resources.BestFitLineParameterSetDialog, owner);
            if (bestFitLineParameterSetDialog is null)
            {
                return;
            }
            // The factory has already set a DataContext; the cast throws if it is not an item view
            // model.
            var viewModel = (BestFitLineParameterSetDialogViewModel)bestFitLineParameterSetDialog.DataContext;
            // initialise default settings..
            viewModel.Initialise(null, DisplaySets, DisplaySets[0], getCurrentDataSetBestfitLineCoefficients);
            // Null when the dialog is opened from the Add button.
            viewModel.RelativePoints = relativePoints;
            bestFitLineParameterSetDialog.ShowDialog();
            bestFitLineParameterSetDialog.Activate();

            // Only a dirty view model is added; otherwise the new line is dropped.
            if (viewModel.IsDirty)
            {
                BestFitLineParameterSets.Add(viewModel);
            }
        }

        /// <summary>
        /// Update the returned best fit lines here.
        /// </summary>
        private void UpdateBestFitLineParameterSets()
        {
            // Built fresh on every call in on-screen order, so an editor with no lines sends an
            // empty list.
            List<IBestFitLineParameterSet> updatedSets = new();
            foreach (var item in BestFitLineParameterSets)
            {
                // Committing before Clone makes the clone carry the edits made in the child
                // dialogs.
                item.CommitModelChanges();
                // The cast throws if Clone returns anything other than a BestFitLineParameterSet.
                updatedSets.Add((BestFitLineParameterSet)item.Model.Clone());
            }
            if (updateBestFitLineParameterSetCollectionCommand.CanExecute(updatedSets))
            {
                updateBestFitLineParameterSetCollectionCommand.Execute(updatedSets);
            }
        }
        #endregion
    }
}
