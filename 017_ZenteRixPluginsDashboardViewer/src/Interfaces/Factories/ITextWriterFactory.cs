/*
 * Creates an ITextWriter for the given file path.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories
{
	using Adapters;

	internal interface ITextWriterFactory
	{
		ITextWriter Create(string path);
	}
}
