/*
 * Tracks what is known about building one alarm definition: its status, its resolved function
 * definition and its parameter identifier. Each setter raises PropertyChanged for listeners only
 * on a real change.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Plugins.Alarm.Models
{
    [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
    internal sealed class AlarmInfo : INotifyPropertyChanged
    {
        private AlarmBuildStatus buildStatus;
        private IFunctionDefinition functionDefinition;
        private string parameterIdentifier;

        public readonly AlarmDefinition AlarmDefinition;

        public AlarmInfo(AlarmDefinition alarmDefinition)
        {
            this.AlarmDefinition = alarmDefinition;
            // Goes through the setter, but no PropertyChanged handler can be attached yet during
            // construction.
            this.BuildStatus = AlarmBuildStatus.Unknown;
        }

        public AlarmBuildStatus BuildStatus
        {
            get => this.buildStatus;
            set
            {
                if (this.buildStatus == value) return;

                this.buildStatus = value;
                this.OnPropertyChanged();
            }
        }

        public IFunctionDefinition FunctionDefinition
        {
            get => this.functionDefinition;
            set
            {
                // Compared by reference, so assigning a different instance notifies even if it
                // would compare equal.
                if (ReferenceEquals(this.functionDefinition, value)) return;

                this.functionDefinition = value;
                this.OnPropertyChanged();
            }
        }

        public string ParameterIdentifier
        {
            get => this.parameterIdentifier;
            set
            {
                // String == compares by value, so assigning an equal string raises nothing.
                if (this.parameterIdentifier == value) return;

                this.parameterIdentifier = value;
                this.OnPropertyChanged();
            }
        }

        [NotifyPropertyChangedInvocator]
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
