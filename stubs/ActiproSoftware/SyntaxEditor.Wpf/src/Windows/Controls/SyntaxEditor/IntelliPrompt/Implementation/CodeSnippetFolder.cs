// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a named folder of code snippets.
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation
{
    public class CodeSnippetFolder : ICodeSnippetFolder
    {
        public CodeSnippetFolder(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public IList<ICodeSnippet> Items { get; } = new List<ICodeSnippet>();
    }
}
