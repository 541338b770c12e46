// Stand-in for Actipro's SyntaxEditor IntelliPrompt: reads a code snippet file (XML): each CodeSnippet element's Header/Title and Snippet/Code text.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CodeSnippetSerializer
    {
        public IEnumerable<ICodeSnippet> LoadFromStream(Stream stream)
        {
            var root = XDocument.Load(stream).Root;
            if (root == null)
                return null;
            return root.DescendantsAndSelf().Where(e => e.Name.LocalName == "CodeSnippet")
                .Select(e => (ICodeSnippet)new CodeSnippet(
                    e.Descendants().FirstOrDefault(d => d.Name.LocalName == "Title")?.Value,
                    e.Descendants().FirstOrDefault(d => d.Name.LocalName == "Code")?.Value))
                .ToList();
        }
    }
}
