// Stand-in for Actipro's SyntaxEditor IntelliPrompt: content written in a small HTML subset; the stand-in gives its text (line breaks kept, tags dropped).
using System.Net;
using System.Text.RegularExpressions;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class HtmlContentProvider : IContentProvider
    {
        private readonly string html;

        public HtmlContentProvider(string html)
        {
            this.html = html ?? string.Empty;
        }

        public static string Escape(string text) => WebUtility.HtmlEncode(text);

        public object GetContent()
        {
            string text = Regex.Replace(html, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return WebUtility.HtmlDecode(text);
        }
    }
}
