/*
 * Runs as a startup step. It asks the view factory for the quick access window and takes the
 * window's data context as the view model. It then copies that view model's data connection
 * controller and function service into static fields and raises a static event with true. Startup
 * is reported as successful whatever happens, so failures show only in the log or as fields that
 * stay unset. The other types are plain data holders with public fields.
 */
using System;
using System.Runtime.InteropServices;
using ZenteRix.Api;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Initialisation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.QuickAccess.Interfaces;

namespace ZenteRix.Plugins.QuickAccess.Models
{
    internal class QuickAccessInitialiser : IInitialise
    {
        private readonly IViewFactory viewFactory;
        private readonly ILogger logger;
        /// <summary>
        /// Static, so one value is shared across the process; it is assigned in Initialise only
        /// when the window's data context is the view model.
        /// </summary>
        public static IFunctionService FunctionService;
        public static IDataConnectionController DataConnectionController;
        /// <summary>
        /// Raised with true after both services are stored; because the event is static,
        /// subscribers must attach before Initialise runs to receive it.
        /// </summary>
        public static event EventHandler<bool> PluginInitialised;

        public QuickAccessInitialiser(IViewFactory viewFactory, ILogger logger)
        {
            this.viewFactory = viewFactory;
            this.logger = logger;
        }

        public Priority InitialisationPriority
        {
            get { return Priority.Midway; }
        }

        public string InitialisationText
        {
            get { return "Initialising Quick Access"; }
        }

        public InitialisationResult Initialise()
        {
            IQuickAccessWindow quickAccessWindow = this.viewFactory.CreateView<IQuickAccessWindow>("QuickAccessWindow");

            if (null == quickAccessWindow)
            {
                this.logger.Error("Failed to show the Quick Access Window");
                // Some plugins might not create a view so don't fail initialisation
                return InitialisationResult.Success;
            }
            else
            {
                //Store off a reference to the services needed to do functions and query the data
                IQuickAccessViewModel quickAccessViewModel = quickAccessWindow.DataContext as IQuickAccessViewModel;
                // The as cast gives null when the data context is some other type; then nothing is
                // stored and no event is raised, yet success is still returned.
                if (quickAccessViewModel != null)
                {
                    DataConnectionController = quickAccessViewModel.GetDataConnectionController();
                    FunctionService = quickAccessViewModel.GetFunctionService();
                    if (PluginInitialised != null)
                    {
                        PluginInitialised(this, true);
                    }
                }
            }

            // Some plugins might not create a view so don't fail initialisation
            return InitialisationResult.Success;

        }

    }

    public class QuickAccessStructs
    {
        public QuickAccessStructs() { }

        /// <summary>
        /// Struct with public fields: assigning it copies every field, so editing a copy leaves the
        /// original unchanged.
        /// </summary>
        public struct ParameterDisplayData
        {
            public string DisplayName;
            public int DisplayNameLength;
            public string ApplicationGroup;
            public bool IsSlowRow;
            public bool IsVirtual;
            public bool IsFunction;
            public string ParameterIdentifier;
            public string SearchNameLowerCase;
            public string SearchDescriptionLowerCase;
            public string SearchApplicationGroupLowerCase;
        }

        public struct ParameterToAdd
        {
            public Guid DisplayId;
            public string ParameterName;
            public Api.Core.Sessions.CompositeSessionContainerIdentifier TargetCompositeSessionContainerId;
        }

        public struct FunctionData
        {
            public string Name;
            public string FunctionText;
            /// <summary>
            /// The list is a reference, so copies of the struct share the same list.
            /// </summary>
            public System.Collections.Generic.List<string> InputParameterIdentifiers;
        }

        public struct PageDisplay
        {
            public Guid Id;
            public bool IsActive;
            public Api.Core.Sessions.CompositeSessionContainerIdentifier CompositeSessionContainerIdentifier;
            public string Title;
            public string Type;
        }

        /// <summary>
        /// Values start at 0, so AddNewDisplay is 1 and AddNewPage is 2, and default(ActionType) is
        /// AddNewParameter.
        /// </summary>
        public enum ActionType
        {
            AddNewParameter = 0,
            AddNewDisplay,
            AddNewPage
        }

        public struct ResultsDisplayItem
        {
            public ActionType Action;
            public string ResultKey;
            public string DisplayedValueLhs;
            public int DisplayedValueLhsLength;
            public string DisplayedValueRhs;
            public byte[] ImageDataLhsBytes;
            public byte[] ImageDataRhsBytes;
        }
    }
}
