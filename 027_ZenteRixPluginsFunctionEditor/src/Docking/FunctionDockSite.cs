/*
 * Extends the docking host so the function editor can activate windows by a string identity stored
 * in their Tag and track which document is primary. On every primary-document change, that
 * document's SerializationId is published through the ActiveDocumentIdentity dependency property,
 * or an empty string when none is primary. When windows close, each one backed by a function
 * document view model is asked in turn whether it may close, and a single refusal cancels the
 * closing event. If none refuses, FunctionDocumentClosed is raised once for each such window,
 * carrying its instance identifier.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Docking
{
    [ExcludeFromCodeCoverage]
    internal sealed class FunctionDockSite : DockSite, IFunctionDockSite
    {
        #region Properties

        /// <summary>
        /// Registered with a null default, so the property reads null until the first
        /// primary-document change.
        /// </summary>
        public static readonly DependencyProperty ActiveDocumentIdentityProperty =
            DependencyProperty.Register(
                "ActiveDocumentIdentity",
                typeof(string),
                typeof(FunctionDockSite),
                new PropertyMetadata(null));

        public string ActiveDocumentIdentity
        {
            get
            {
                return (string)GetValue(ActiveDocumentIdentityProperty);
            }

            set
            {
                SetValue(ActiveDocumentIdentityProperty, value);
            }
        }

        #endregion

        #region Events

        public event EventHandler<FunctionDocumentClosedEventArgs> FunctionDocumentClosed;

        #endregion

        #region Built-ins

        public FunctionDockSite()
        {
            PrimaryDocumentChanged += HandlePrimaryDocumentChanged;
            WindowsClosing += HandleWindowsClosing;
        }

        #endregion

        #region Methods

        public void ActivateDocument(string identity)
        {
            // Matches on Tag cast to string, so a document whose Tag holds a non-string value
            // throws InvalidCastException, and a missing match does nothing. Documents are
            // activated through Activate(true), whereas tool windows use the parameterless
            // overload.
            Documents.FirstOrDefault(x => (string)x.Tag == identity)
               ?.Activate(true);
        }

        public void ActivateToolWindow(string identity)
        {
            ToolWindows.FirstOrDefault(x => (string)x.Tag == identity)
               ?.Activate();
        }

        private void HandlePrimaryDocumentChanged(object sender, DockingWindowEventArgs e)
        {
            if (e.Window == null)
            {
                ActiveDocumentIdentity = string.Empty;
                return;
            }

            ActiveDocumentIdentity = e.Window.SerializationId;
        }

        private void HandleWindowsClosing(object sender, DockingWindowsEventArgs e)
        {
            foreach (var window in e.Windows)
            {
                if (window.DataContext is not IFunctionDocumentViewModel context)
                {
                    // A window without a function document view model is skipped; windows after it
                    // are still asked.
                    continue;
                }

                // The first refusal cancels the event, marks it handled and returns at once. With
                // three closing documents where the second refuses, the third is never asked and
                // no FunctionDocumentClosed is raised.
                if (!context.WindowClosing())
                {
                    e.Cancel = true;
                    e.Handled = true;
                    return;
                }
            }

            // Raised only once every document in the batch has agreed to close.
            foreach (var window in e.Windows)
            {
                if (window.DataContext is IFunctionDocumentViewModel context)
                {
                    FunctionDocumentClosed?.Invoke(this, new FunctionDocumentClosedEventArgs(context.InstanceIdentifier));
                }
            }
        }

        #endregion
    }
}
