/*
 * Choices for where a session identifier comes from, each with Description text and handled by
 * EnumDescriptionTypeConverter.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration
{
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	public enum SessionIdentifierSource
	{
		[DescriptionAttribute("Broker")]
		Broker,
		[DescriptionAttribute("Manual Entry")]
		ManualEntry,
	}
}
