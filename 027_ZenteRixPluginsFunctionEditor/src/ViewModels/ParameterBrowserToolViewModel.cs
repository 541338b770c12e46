/*
 * A dockable tool-window view model that extends the parameter browser with processor and constant
 * browsers and turns a browser item action into text for the function editor. The constructor
 * registers both extra controllers with the aggregator passed to the base, subscribes to the
 * action events, then sets the docking layout from resources. Each handler sends an
 * InsertFunctionEditorText signal on the signal bus: a constant as "#Name", a parameter as
 * "$Identifier" and a processor as a call template with placeholders. UnsubscribeFromEvents
 * detaches these handlers after the base class detaches its own.
 */
using System;

using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Properties;
using ZenteRix.Plugins.FunctionEditor.Signal;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using ZenteRix.Plugins.GroupedBrowser.ViewModels;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal sealed class ParameterBrowserToolViewModel: ParameterBrowserViewModel, IParameterBrowserToolViewModel
    {
        /// <summary>
        /// Both controllers are kept so UnsubscribeFromEvents can detach from the same instances it
        /// subscribed to.
        /// </summary>
        readonly IConstantBrowserController constantBrowserController;
        readonly IProcessorBrowserController processorBrowserController;

        /// <summary>
        /// These back the docking properties. Their setters raise PropertyChanged only when the
        /// value actually changes; Title is the exception.
        /// </summary>
        ActiproSoftware.Windows.Controls.Side defaultDock;
        string dockGroup;
        string identity;
        bool isInitiallyAutoHidden;
        string title;
        bool attach;

        public ParameterBrowserToolViewModel(
            ILogger logger,
            ISignalBus signalBus,
            IGroupedBrowserAggregatorController groupedBrowserAggregatorController,
            IParameterBrowserController parameterBrowserController,
            IProcessorBrowserController processorBrowserController,
            IConstantBrowserController constantBrowserController,
            IDispatcherSchedulerProvider schedulerProvider,
            IContextMenuManager contextMenuManager) : base(
                                                    logger,
                                                    signalBus,
                                                    groupedBrowserAggregatorController,
                                                    parameterBrowserController,
                                                    schedulerProvider,
                                                    contextMenuManager)
        {
            this.processorBrowserController = processorBrowserController;
            this.constantBrowserController = constantBrowserController;

            groupedBrowserAggregatorController.RegisterBrowserController(this.processorBrowserController);
            groupedBrowserAggregatorController.RegisterBrowserController(this.constantBrowserController);

            // Must follow the field assignments above, because SubscribeToEvents dereferences both
            // controller fields.
            this.SubscribeToEvents();

            // Runs through the property setters, so PropertyChanged is raised for each layout
            // value during construction.
            this.ApplyLayout();
        }

        public ActiproSoftware.Windows.Controls.Side DefaultDock
        {
            get => this.defaultDock;
            set
            {
                if (this.defaultDock != value)
                {
                    this.defaultDock = value;
                    this.NotifyPropertyChanged(nameof(this.DefaultDock));
                }
            }
        }
        public string DockGroup
        {
            get => this.dockGroup;
            set
            {
                if (this.dockGroup != value)
                {
                    this.dockGroup = value;
                    this.NotifyPropertyChanged(nameof(this.DockGroup));
                }
            }
        }
        public string Identity
        {
            get => this.identity;
            set
            {
                if (this.identity != value)
                {
                    this.identity = value;
                    this.NotifyPropertyChanged(nameof(Identity));
                }
            }
        }
        public bool IsInitiallyAutoHidden
        {
            get => this.isInitiallyAutoHidden;
            set
            {
                if (this.isInitiallyAutoHidden != value)
                {
                    this.isInitiallyAutoHidden = value;
                    this.NotifyPropertyChanged(nameof(IsInitiallyAutoHidden));
                }
            }
        }
        public bool Attach
        {
            get => this.attach;
            set
            {
                if (this.attach != value)
                {
                    this.attach = value;
                    this.NotifyPropertyChanged(nameof(Attach));
                }
            }
        }
        /// <summary>
        /// Unlike the other properties, this setter notifies on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public string Title
        {
            get => this.title;
            set
            {
                this.title = value;
                this.NotifyPropertyChanged(nameof(this.Title));
            }
        }

        void SubscribeToEvents()
        {
            this.ParameterActionRequested += this.HandleParameterActionRequested;
            this.constantBrowserController.BrowserGroupItemActionRequested += this.HandleConstantActionRequested;
            this.processorBrowserController.BrowserGroupItemActionRequested += this.HandleProcessorActionRequested;
        }
        protected override void UnsubscribeFromEvents()
        {
            // The base teardown runs first, then the three handlers added by SubscribeToEvents are
            // removed.
            base.UnsubscribeFromEvents();
            this.ParameterActionRequested -= this.HandleParameterActionRequested;
            this.constantBrowserController.BrowserGroupItemActionRequested -= this.HandleConstantActionRequested;
            this.processorBrowserController.BrowserGroupItemActionRequested -= this.HandleProcessorActionRequested;

        }
        void ApplyLayout()
        {
            this.Title = Resources.FunctionParameterBrowserTitle;
            this.Identity = Resources.FunctionParameterBrowserWindowIdentity;
            // Default layout: docked at the bottom in the output dock group, visible rather than
            // auto-hidden, and attached.
            this.DefaultDock = ActiproSoftware.Windows.Controls.Side.Bottom;
            this.DockGroup = Resources.DockGroupOutput;
            this.IsInitiallyAutoHidden = false;
            this.Attach = true;

        }

        private void HandleConstantActionRequested(object sender, BrowserGroupItemActionRequestedEventArgs e)
        {
            // For example, a constant named Pi inserts "#Pi".
            this.SignalBus.Send(new InsertFunctionEditorText(new InsertFunctionEditorTextData
            {
                Text = "#" + e.BrowserGroupItem.Name
            }));
        }

        void HandleParameterActionRequested(object sender, BrowserGroupItemActionRequestedEventArgs e)
        {
            // Both branches prefix Identifier with "$". The first reads it through
            // IParameterBrowserGroupItem; the second reads it from the base item.
            var isGroupedBrowser = e.BrowserGroupItem as IParameterBrowserGroupItem;

            this.SignalBus.Send(new InsertFunctionEditorText(new InsertFunctionEditorTextData
            {
                Text = (isGroupedBrowser != null ? "$" + ((IParameterBrowserGroupItem)e.BrowserGroupItem).Identifier : "$" + e.BrowserGroupItem.Identifier)
            }));
        }
        void HandleProcessorActionRequested(object sender, BrowserGroupItemActionRequestedEventArgs e)
        {
            var processor = e.BrowserGroupItem as IProcessorBrowserGroupItem;
            // A non-processor item gives "Name(?)". ArgumentCount 0 gives "Name()". ArgumentCount
            // 1 gives "Name( )". ArgumentCount 3 builds ",,", which Replace turns into ", , ", and
            // with the leading space this yields "Name( , , )".
            var functionText = processor == null ? e.BrowserGroupItem.Name + "(?)" : e.BrowserGroupItem.Name + "(" + (processor.ArgumentCount < 1 ? string.Empty : " " + new string(',', processor.ArgumentCount - 1).Replace(",", ", ")) + ")";

            this.SignalBus.Send(new InsertFunctionEditorText(new InsertFunctionEditorTextData { Text = functionText }));
        }
    }
}
