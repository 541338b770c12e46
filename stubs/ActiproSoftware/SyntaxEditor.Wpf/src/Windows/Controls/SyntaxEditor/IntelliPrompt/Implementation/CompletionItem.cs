// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a completion item (its text, image, description and the text put before and after the caret when it is committed).
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CompletionItem : ICompletionItem
    {
        public CompletionItem(string text, IImageSourceProvider imageSourceProvider, IContentProvider descriptionProvider)
            : this(text, imageSourceProvider, descriptionProvider, null, null)
        {
        }

        public CompletionItem(string text, IImageSourceProvider imageSourceProvider, IContentProvider descriptionProvider, string autoCompletePreText, string autoCompletePostText)
        {
            Text = text;
            ImageSourceProvider = imageSourceProvider;
            DescriptionProvider = descriptionProvider;
            AutoCompletePreText = autoCompletePreText ?? text;
            AutoCompletePostText = autoCompletePostText;
        }

        public string Text { get; }

        public IImageSourceProvider ImageSourceProvider { get; }

        public IContentProvider DescriptionProvider { get; }

        public string AutoCompletePreText { get; }

        public string AutoCompletePostText { get; }
    }
}
