// Stand-in for Actipro's SyntaxEditor IntelliPrompt: a named folder of code snippets.
using System.Collections.Generic;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt
{
    public interface ICodeSnippetFolder
    {
        string Name { get; }

        IList<ICodeSnippet> Items { get; }
    }
}
