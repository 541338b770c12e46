/*
 * Wraps a file-backed TextWriter behind the ITextWriter interface. File.CreateText creates the
 * file, or overwrites an existing one, and writes UTF-8 text.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Adapters
{
	using System.IO;
	using Interfaces.Adapters;

	internal sealed class TextWriterAdapter : ITextWriter
	{
		private readonly TextWriter textWriter;

		public TextWriterAdapter(string path)
		{
			this.textWriter = File.CreateText(path);
		}

		public void Close()
		{
			this.textWriter.Close();
		}

		public void WriteLine(string text)
		{
			this.textWriter.WriteLine(text);
		}
	}
}
