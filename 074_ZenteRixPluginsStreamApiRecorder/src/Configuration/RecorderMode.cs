/*
 * Recorder mode choices, each with Description text for display, converted through
 * EnumDescriptionTypeConverter.
 */
using System.Windows.Controls;
using System.ComponentModel;

namespace ZenteRix.Plugins.StreamApiRecorder.Configuration
{
	[TypeConverter(typeof(EnumDescriptionTypeConverter))]
	internal enum RecorderMode
	{
		[DescriptionAttribute("Live")]
		Live,
		[DescriptionAttribute("Live with Catch Up")]
		LiveWithCatchUp,
	}
}
