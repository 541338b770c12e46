#region

using System;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.Alarm.Models;

#endregion

namespace ZenteRix.Plugins.Alarm.Signal
{
	/// <summary>
	/// The data wrapper for <see cref="OpenAlarmPropertiesEditor" />.
	/// </summary>
	internal sealed class OpenAlarmPropertiesEditorData
	{
		/// <summary>
		/// Exactly one of AlarmDefinition and AlarmGroup is set, depending on which constructor is
		/// used. The other field stays null.
		/// </summary>
		public OpenAlarmPropertiesEditorData(AlarmDefinition alarmDefinition)
		{
			AlarmDefinition = alarmDefinition;
		}

		public OpenAlarmPropertiesEditorData(AlarmGroup alarmGroup)
		{
			AlarmGroup = alarmGroup;
		}

		/// <summary>
		/// The alarm to open the properties editor for.
		/// </summary>
		public readonly AlarmDefinition AlarmDefinition;

		/// <summary>
		/// The alarm group to open the properties editor for.
		/// </summary>
		public readonly AlarmGroup AlarmGroup;
	}

	/// <summary>
	/// A signal for announcing to open the widget properties editor. The data wrapper is <see cref="OpenAlarmPropertiesEditorData" />.
	/// </summary>
	internal sealed class OpenAlarmPropertiesEditor : SignalBase<OpenAlarmPropertiesEditorData>
	{
		/// <summary>
		/// A signal for announcing to open the widget properties editor.
		/// </summary>
		public OpenAlarmPropertiesEditor([NotNull] OpenAlarmPropertiesEditorData data)
			: base(data)
		{
			// The check runs after the base constructor has already received data, so the base
			// constructor sees a null before this throws.
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}
		}
	}
}
