using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Model;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Presentation.Signals;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Client.Presentation.Displays;
using ZenteRix.Client.Presentation.PropertiesWindows;

namespace ZenteRix.Client.Presentation.ParameterProperties
{
    /// <summary>
    /// <see cref="IParameterPropertiesController"/>: keeps the parameters whose properties are shown and the level they
    /// are shown at. For each parameter the properties view model registered under the name (through the view registry,
    /// or the display registry for a display type) is resolved from the container with the parameter's controller; the
    /// parameter properties tool window shows them, and follows each new selection once it is open.
    /// </summary>
    public sealed class ParameterPropertiesController : IParameterPropertiesController
    {
        private const string Title = "Parameter Properties";
        private const int Width = 300;

        private readonly IActiveDisplayManager activeDisplayManager;
        private readonly DisplayRegistry displayRegistry;
        private readonly ILifetimeScope lifetimeScope;
        private readonly IModelController modelController;
        private readonly IParameterControllerFactory parameterControllerFactory;
        private readonly ISignalBus signalBus;
        private readonly IViewRegistry viewRegistry;
        private readonly IWorkbookService workbookService;
        /// <summary>
        /// This is never null: GetParameterProperties turns a null input into an empty list.
        /// </summary>
        private IReadOnlyCollection<IParameterController> currentParameterControllers = new List<IParameterController>();
        private PropertyLevel currentPropertyLevel = PropertyLevel.Display;
        /// <summary>
        /// This is created by the first ShowParameterProperties call. Until then
        /// GetParameterProperties only returns view models and updates no window.
        /// </summary>
        private PropertiesView view;

        public ParameterPropertiesController(ILifetimeScope lifetimeScope, IViewRegistry viewRegistry, DisplayRegistry displayRegistry,
            IActiveDisplayManager activeDisplayManager, ISignalBus signalBus, IParameterControllerFactory parameterControllerFactory,
            IModelController modelController, IWorkbookService workbookService)
        {
            this.parameterControllerFactory = parameterControllerFactory;
            this.modelController = modelController;
            this.workbookService = workbookService;
            this.lifetimeScope = lifetimeScope;
            this.viewRegistry = viewRegistry;
            this.displayRegistry = displayRegistry;
            this.activeDisplayManager = activeDisplayManager;
            this.signalBus = signalBus;
        }

        public IReadOnlyCollection<ISelectedParameterPropertiesViewModel> GetParameterProperties(PropertyLevel propertyLevel,
            string parameterPropertiesViewName, IReadOnlyCollection<IParameterController> parameterControllers,
            out PropertyLevel previousPropertyLevel, out IReadOnlyCollection<IParameterController> previousParameterControllers)
        {
            // The level and parameters in force before this call are handed back before being
            // replaced, so a caller can restore them later.
            previousPropertyLevel = currentPropertyLevel;
            previousParameterControllers = currentParameterControllers;
            currentPropertyLevel = propertyLevel;
            currentParameterControllers = parameterControllers ?? new List<IParameterController>();

            // The view registry is asked first. The display registry's type is used only when the
            // name has no view registration, or one with no view model interface.
            Type type = viewRegistry.GetRegistration(parameterPropertiesViewName)?.ViewModelInterface ??
                        displayRegistry.GetParameterPropertiesType(parameterPropertiesViewName);
            // When no type is found the result is an empty list. ResolveOptional gives null for a
            // type the container lacks, and OfType drops nulls and foreign types, so the result
            // can be shorter than the controller list.
            var propertiesViewModels = type == null
                ? new List<ISelectedParameterPropertiesViewModel>()
                : currentParameterControllers.Select(c => lifetimeScope.ResolveOptional(type, new TypedParameter(typeof(IParameterController), c)))
                                             .OfType<ISelectedParameterPropertiesViewModel>()
                                             .ToList();

            // Once the window exists, every call replaces what it shows, even calls that do not
            // come through ShowParameterProperties.
            if (view != null)
            {
                view.DataContext = PropertyItem.Create(propertiesViewModels.Cast<object>().ToList());
            }

            return propertiesViewModels;
        }

        /// <summary>
        /// Shows the properties of the parameters selected on the active display.
        /// </summary>
        public void ShowParameterProperties(PropertyLevel propertyLevel, string parameterPropertiesViewName)
        {
            // With no active display or no parameter set provider the selection is empty, and the
            // window is still shown.
            var selected = activeDisplayManager.GetActiveDisplay()?.ParameterSetProvider?.ParameterSetControllers
                                               .Where(s => s.IsSelected)
                                               .SelectMany(s => s.ParameterControllers)
                                               .ToList() ?? new List<IParameterController>();
            ShowParameterProperties(selected, propertyLevel, parameterPropertiesViewName);
        }

        /// <summary>
        /// The parameters get controllers of their own (on no display), with the settings the open workbook keeps for
        /// each parameter (its model with that mapped identifier), and their properties are shown.
        /// </summary>
        public void ShowParameterProperties(IReadOnlyList<IParameter> parameters, PropertyLevel propertyLevel, string parameterPropertiesViewName)
        {
            var workbook = workbookService.CurrentWorkbook;
            // The display argument is null. With no open workbook the model argument is null as
            // well; otherwise it is the first workbook parameter with this identifier.
            var parameterControllers = parameters
                .Select(p => parameterControllerFactory.Create(p, null, modelController, AtlasColor.Default, workbook,
                    workbook?.Parameters.FirstOrDefault(m => m.MappedIdentifier == p.Identifier)))
                .ToList();
            ShowParameterProperties(parameterControllers, propertyLevel, parameterPropertiesViewName);
        }

        public void ShowParameterProperties(IReadOnlyList<IParameterController> parameterControllers, PropertyLevel propertyLevel,
            string parameterPropertiesViewName)
        {
            // The view must exist before GetParameterProperties runs so that call fills its
            // DataContext. Every call reuses the same view instance.
            view ??= new PropertiesView();
            GetParameterProperties(propertyLevel, parameterPropertiesViewName, parameterControllers, out _, out _);
            signalBus.Send(new ShowToolWindow(new ToolWindowDetails(Guid.Empty, view, nameof(ISelectedParameterPropertiesContainerView), Title,
                Position.Right, Width)));
        }
    }
}
