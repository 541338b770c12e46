/*
 * Browser item carrying a constant, exposing its constant type, its value as text and its value
 * type.
 */
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IConstantBrowserGroupItem : IBrowserGroupItem
	{
		ConstantType ConstantType { get; }
		string ConstantValue { get; }
		ConstantValueType ConstantValueType { get; }
	}
}
