// Stand-in for Actipro's SyntaxEditor: reader of language definition (.langdef) files. The tree holds no such file (the program's only language is built in code), so the stand-in reads none.
using System;
using System.IO;
using ActiproSoftware.Text;

namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class SyntaxLanguageDefinitionSerializer
    {
        public void InitializeFromStream(ISyntaxLanguage language, Stream stream)
        {
            throw new NotSupportedException("Language definition files are not read by the syntax editor stand-in.");
        }

        public ISyntaxLanguage LoadFromStream(Stream stream)
        {
            throw new NotSupportedException("Language definition files are not read by the syntax editor stand-in.");
        }
    }
}
