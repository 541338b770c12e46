/*
 * Minimal line-writing abstraction over a text file.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Adapters
{
	internal interface ITextWriter
	{
		void Close();

		void WriteLine(string text);
	}
}
