/*
 * A syntax editor control that keeps its text in sync with a function document view model taken
 * from its DataContext. When the DataContext becomes such a view model, its FunctionText is loaded
 * into the editor. After that, every text change is written back to FunctionText and every change
 * of the document's modified flag is written to IsDirty. The default context menu gains Format
 * Selection and Format Document commands.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Properties;

namespace ZenteRix.Plugins.FunctionEditor.SyntaxEditor
{
    [ExcludeFromCodeCoverage]
    internal sealed class FunctionSyntaxEditor : ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor, IFunctionSyntaxEditor
    {
        /// <summary>
        /// Assigned only when DataContext is an IFunctionDocumentViewModel. A null or differently
        /// typed DataContext leaves the last matching view model in place, so the handlers keep
        /// writing to it.
        /// </summary>
        IFunctionDocumentViewModel functionDocumentViewModel;

        public FunctionSyntaxEditor()
        {
            this.DataContextChanged += this.OnDataContextChanged;
            this.DocumentTextChanged += this.OnDocumentTextChanged;
            this.DocumentIsModifiedChanged += this.OnDocumentIsModifiedChanged;
        }

        private void OnDocumentIsModifiedChanged(object sender, RoutedEventArgs routedEventArgs)
        {
            if (this.functionDocumentViewModel == null)
            {
                return;
            }

            this.functionDocumentViewModel.IsDirty = this.Document.IsModified;
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (this.DataContext == null)
            {
                return;
            }

            var vm = this.DataContext as IFunctionDocumentViewModel;

            if (vm == null)
            {
                return;
            }

            this.functionDocumentViewModel = vm;
            // The field is assigned before SetText, so any text-change or modified events raised
            // while loading already go to the new view model.
            this.Document.SetText(this.functionDocumentViewModel.FunctionText);
        }
        void OnDocumentTextChanged(object sender, EditorSnapshotChangedEventArgs args)
        {
            if (this.functionDocumentViewModel == null)
            {
                return;
            }

            // The whole snapshot text is copied, not the changed range, so FunctionText always
            // equals the editor's full text.
            this.functionDocumentViewModel.FunctionText = args.NewSnapshot.Text;
        }

        protected override ContextMenu CreateDefaultContextMenu()
        {
            var defaultContextMenu = base.CreateDefaultContextMenu();
            // The separator and both format items are appended after the base menu's own items.
            // CommandTarget = this routes each command to this editor instance.
            defaultContextMenu.Items.Add(new Separator());
            defaultContextMenu.Items.Add(
                new MenuItem
                {
                    Command = EditorCommands.FormatSelection,
                    CommandTarget = this,
                    Header = Properties.Resources.FormatSelection
                });
            defaultContextMenu.Items.Add(
                new MenuItem
                {
                    Command = EditorCommands.FormatDocument,
                    CommandTarget = this,
                    Header = Properties.Resources.FormatDocument
                });

            return defaultContextMenu;
        }
    }
}
