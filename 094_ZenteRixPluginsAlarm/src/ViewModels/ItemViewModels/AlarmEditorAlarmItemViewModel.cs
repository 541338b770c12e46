/*
 * Wraps one alarm definition for the alarm editor. Its single Enabled checkbox reads and writes
 * whichever of the definition's three evaluation flags matches the current EvaluationMode. Changes
 * to Enabled are reported to the owning group item so it can recompute its combined state. Name
 * and AlarmSource changes on the definition are forwarded as notifications for the properties of
 * the same name.
 */
using System;
using System.ComponentModel;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Alarm.Models;

namespace ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels
{
internal sealed class AlarmEditorAlarmItemViewModel : ViewModelBase
{
	#region Fields

	public readonly AlarmDefinition AlarmDefinition;

	private readonly AlarmEditorGroupItemViewModel parent;

	private AlarmBuildStatus buildStatus;

	private EvaluationMode evaluationMode;

	#endregion

	#region Constructors

	/// <summary>
	/// The item subscribes to the definition's PropertyChanged here, and the subscription is
	/// removed on disposal.
	/// </summary>
	public AlarmEditorAlarmItemViewModel([NotNull] AlarmDefinition alarmDefinition, AlarmEditorGroupItemViewModel parent)
	{
		if (alarmDefinition == null)
			throw new ArgumentNullException(nameof(alarmDefinition));

		AlarmDefinition = alarmDefinition;
		this.parent     = parent;
		alarmDefinition.PropertyChanged += AlarmDefinitionOnPropertyChanged;
	}

	#endregion

	#region Properties

	public AlarmSourceType AlarmSource => AlarmDefinition.AlarmSource;

	public AlarmBuildStatus BuildStatus
	{
		get => buildStatus;
		set
		{
			if (buildStatus == value)
				return;

			buildStatus = value;
			NotifyPropertyChanged(nameof(BuildStatus));
		}
	}

	public bool Enabled
	{
		get
		{
			// For example, in Manual mode Enabled is EvaluateForManual; EvaluateForLive and
			// EvaluateForLoadSession are neither read nor written.
			switch (EvaluationMode)
			{
			case EvaluationMode.Live: return EvaluateForLive;
			case EvaluationMode.LoadSession: return EvaluateForLoadSession;
			case EvaluationMode.Manual: return EvaluateForManual;
			default: throw new ArgumentOutOfRangeException();
			}
		}
		set
		{
			// Returning when nothing changes stops the parent from recomputing. The group relies
			// on this when it pushes its own value down to every alarm that already holds it.
			if (Enabled == value)
				return;

			switch (EvaluationMode)
			{
			case EvaluationMode.Live: EvaluateForLive = value; break;
			case EvaluationMode.LoadSession: EvaluateForLoadSession = value; break;
			case EvaluationMode.Manual: EvaluateForManual = value; break;
			default: throw new ArgumentOutOfRangeException();
			}

			// The flag is written before the parent recomputes, so the parent's pass sees this
			// alarm's new value.
			parent.DetermineAllAlarmsSelected();
			NotifyPropertyChanged(nameof(Enabled));
		}
	}

	public bool EvaluateForLive
	{
		get => AlarmDefinition.EvaluateForLive;
		set => AlarmDefinition.EvaluateForLive = value;
	}

	public bool EvaluateForManual
	{
		get => AlarmDefinition.EvaluateForManual;
		set => AlarmDefinition.EvaluateForManual = value;
	}

	public bool EvaluateForLoadSession
	{
		get => AlarmDefinition.EvaluateForLoadSession;
		set => AlarmDefinition.EvaluateForLoadSession = value;
	}

	public EvaluationMode EvaluationMode
	{
		get => evaluationMode;
		set
		{
			if (SetProperty(ref evaluationMode, value))
			{
				// Switching mode switches which flag Enabled reads, so the checkbox must be
				// refreshed even though no flag changed.
				NotifyPropertyChanged(nameof(Enabled));
			}
		}
	}

	public string Name => AlarmDefinition.Name;

	#endregion

	#region Methods

	protected override void OnDisposeManagedResources()
	{
		if (AlarmDefinition != null)
		{
			AlarmDefinition.PropertyChanged -= AlarmDefinitionOnPropertyChanged;
		}

		base.OnDisposeManagedResources();
	}

	private void AlarmDefinitionOnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		switch (e.PropertyName)
		{
		case nameof(Models.AlarmDefinition.Name):
			NotifyPropertyChanged(nameof(Name));
			break;
		case nameof(Models.AlarmDefinition.AlarmSource):
			NotifyPropertyChanged(nameof(AlarmSource));
			break;
		}
	}

	#endregion
}
}
