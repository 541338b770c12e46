/*
 * Browser item describing a parameter: application name, optional display range, optional filter
 * frequency and type, format string, units, flags for function, slow-row and virtual kinds, and a
 * Clone method.
 */
using ZenteRix.Api;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IParameterBrowserGroupItem : IBrowserGroupItem
	{
		string ApplicationName { get; }
		double? DisplayMaximum { get; }
		double? DisplayMinimum { get; }
		double? FilterFrequency { get; }
		FilterType? FilterType { get; }
		string FormatString { get; }
		bool IsFunction { get; }
		bool IsSlowRow { get; }
		bool IsVirtual { get; }
		string Units { get; }

		IParameterBrowserGroupItem Clone();
	}
}
