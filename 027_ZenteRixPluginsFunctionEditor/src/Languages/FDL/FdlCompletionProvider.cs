/*
 * Builds IntelliPrompt completion lists for the FDL editor from three browser controllers.
 * RequestSession checks the character just before the caret and the token there. '#' or a constant
 * token yields constants, and '$' or a parameter token yields parameters. When neither list was
 * added, it yields processors, each carrying call text from GetProcessorText. The list is sorted
 * and opened only when it holds at least one item, and every list is read from a controller's
 * Filtered collection at request time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Windows.Extensions;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using ZenteRix.Plugins.FunctionEditor.Languages.FDL.Language;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;

namespace ZenteRix.Plugins.FunctionEditor.Languages.FDL
{
    // http://help.actiprosoftware.com/203/index.html#topic_completionproviders.html
    // https://github.com/Actipro/WPF-Controls-Samples-CS/blob/master/SyntaxEditor/CSharp/CompletionProviders.cs
    internal sealed class FdlCompletionProvider : CompletionProviderBase, IFdlCompletionProvider
    {
        private readonly IProcessorBrowserController processorBrowserController;
        private readonly IParameterBrowserController parameterBrowserController;
        private readonly IConstantBrowserController constantBrowserController;

        public FdlCompletionProvider(
            IProcessorBrowserController processorBrowserController,
            IParameterBrowserController parameterBrowserController,
            IConstantBrowserController constantBrowserController)
            : base("Fdl")
        {
            this.processorBrowserController = processorBrowserController;
            this.parameterBrowserController = parameterBrowserController;
            this.constantBrowserController = constantBrowserController;

            // Each controller is set to BrowserGroup.All before any session is requested, and
            // every list below is read from that controller's Filtered collection.
            this.processorBrowserController.SelectedGroup = BrowserGroup.All;
            this.parameterBrowserController.SelectedGroup = BrowserGroup.All;
            this.constantBrowserController.SelectedGroup = BrowserGroup.All;
        }

        public override bool RequestSession(IEditorView view,
            bool canCommitWithoutPopup)
        {
            // Typed text is matched against each item's display text, which is the browser item's
            // Name for every kind of item built here.
            CompletionSession session = new CompletionSession
            {
                CanCommitWithoutPopup = canCommitWithoutPopup,
                MatchOptions = CompletionMatchOptions.TargetsDisplayText
            };

            ITextSnapshotReader reader = view.GetReader();
            // ReadCharacterReverse returns the character before the reader's position and moves
            // the reader back over it, so the token checks below use that new position.
            char previousNonWhitespaceCharacter = reader.ReadCharacterReverse();
            bool added = false;
            bool addedConstants = false;
            switch (previousNonWhitespaceCharacter)
            {
                case '#':
                    session.Items.AddRange(GetConstantCompletionItems());
                    addedConstants = true;
                    break;
                case '$':
                    session.Items.AddRange(GetParameterCompletionItems());
                    added = true;
                    break;
                default:
                    break;
            }
            // The token under the reader can add a list the trigger character did not. The flags
            // stop the same list being added twice, e.g. '$' typed while the reader sits on a
            // parameter token.
            if (!reader.IsAtSnapshotStart)
            {
                var token = reader.Token;
                if (token.Id == FdlTokenId.Parameter && !added)
                {
                    session.Items.AddRange(GetParameterCompletionItems());
                    added = true;
                }
                if (token.Id == FdlTokenId.Constant && !addedConstants)
                {
                    session.Items.AddRange(GetConstantCompletionItems());
                    addedConstants = true;
                }
            }

            // Processors are offered only when neither constants nor parameters were added; a null
            // Filtered collection makes the method return false with no session.
            if (!(addedConstants || added))
            {
                if (processorBrowserController.Filtered == null) return false;
                foreach (IBrowserGroupItem item in processorBrowserController.Filtered)
                {
                    // Set the hyper text hint properly
                    var hyperText = GetProcessorText(item);

                    session.Items.Add(new CompletionItem(
                        item.Name,                                         // Text to completed and filtered against
                        new CommonImageSourceProvider(CommonImage.Method), // Icon from actipro library of icons
                        new PlainTextContentProvider(item.Description),    //Tool tip hint text
                        hyperText.Item1,                                   // left hyperlink text
                        hyperText.Item2                                    // right hyperlink text
                        ));
                }
            }

            // An empty list, e.g. from an empty Filtered collection, leaves the session unopened
            // and returns false.
            if (session.Items.Count > 0)
            {
                view.Scroller.ScrollToCaret();

                session.SortItems();
                session.Open(view);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Lazily yields one item per non-null constant; a null Filtered collection yields nothing.
        /// Cast requires every non-null element to be an IConstantBrowserGroupItem.
        /// </summary>
        private IEnumerable<CompletionItem> GetConstantCompletionItems()
        {
            if (constantBrowserController.Filtered == null) yield break;
            foreach (IConstantBrowserGroupItem browserGroupItem in constantBrowserController.Filtered.Cast<IConstantBrowserGroupItem>().Where(browserGroupItem => browserGroupItem != null))
            {
                // Tooltip text starts with the scope: a Global constant described as "Max rate"
                // gives "Global constant. Max rate". Any other ConstantType is labelled Session,
                // and a blank description adds nothing.
                string name = $"{(browserGroupItem.ConstantType == ConstantType.Global ? "Global" : "Session")} constant.";
                if (!string.IsNullOrWhiteSpace(browserGroupItem.Description))
                {
                    name += $" {browserGroupItem.Description}";
                }
                yield return new CompletionItem(
                    browserGroupItem.Name,
                    new CommonImageSourceProvider(browserGroupItem.ConstantType == ConstantType.Global ? CommonImage.Reference : CommonImage.Constant),
                    new PlainTextContentProvider(name)
                );
            }
        }

        /// <summary>
        /// Lazily yields one item per element of Filtered that is an IParameterBrowserGroupItem,
        /// and the type test also drops nulls. Identifier fills the first trailing text argument,
        /// and the second is null.
        /// </summary>
        private IEnumerable<CompletionItem> GetParameterCompletionItems()
        {
            if (parameterBrowserController.Filtered == null) yield break;
            var parameterCompletionItems = parameterBrowserController.Filtered.Where(browserGroupItem => browserGroupItem is IParameterBrowserGroupItem);
            foreach (IBrowserGroupItem item in parameterCompletionItems)
            {
                yield return new CompletionItem(
                    item.Name,                                         // Text to completed and filtered against
                    new CommonImageSourceProvider(CommonImage.Parameter), // Icon from actipro library of icons
                    new PlainTextContentProvider(item.Description),    //Tool tip hint text
                    item.Identifier,                                   // left hyperlink text
                    null                                               // right hyperlink text
                );
            }
        }

        /// <summary>
        /// Builds the two trailing text arguments of a processor item. A non-processor gives
        /// ("Name(", ")"). ArgumentCount 3 gives new string(',', 2) = ",,", which is replaced to ",
        /// , " and prefixed by a space, so the result is ("Name(", " , , )"). ArgumentCount 1 gives
        /// " )", and 0 or less gives ")".
        /// </summary>
        private Tuple<string, string> GetProcessorText(IBrowserGroupItem item)
        {
            var processorGroupItem = item as IProcessorBrowserGroupItem;
            if (processorGroupItem == null) return new Tuple<string, string>($"{item.Name}(", ")");
            string closingSuffix = processorGroupItem.ArgumentCount < 1 ? string.Empty : $" {new string(',', processorGroupItem.ArgumentCount - 1).Replace(",", ", ")}";
            return new Tuple<string, string>($"{processorGroupItem.Name}(", $"{closingSuffix})");
        }

    }
}
