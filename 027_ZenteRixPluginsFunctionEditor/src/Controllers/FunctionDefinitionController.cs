/*
 * Wraps one function definition for editing. Most properties read and write straight through to
 * the wrapped definition or its calculation-mode info. Most setters return early when the value is
 * unchanged; otherwise they write it and raise PropertyChanged with the property's name. The
 * editor controller passed in is consulted only when renaming, to reject a name another definition
 * already uses. A rename also carries the new name to a matching first output parameter and marks
 * the wrapper dirty. IsDirty and IsDeleted live here rather than on the definition.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Controllers
{
    internal sealed class FunctionDefinitionController :
        DisposableBase,
        IFunctionDefinitionController
    {
        /// <summary>
        /// Used only by the Name setter, to look up the other function definitions when checking
        /// for a duplicate name.
        /// </summary>
        private readonly IFunctionEditorController functionEditorController;

        /// <summary>
        /// Backing field for IsDirty; it starts false, and within this class only a successful
        /// rename sets it to true.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// A null functionDef throws NullReferenceException on the first line, before any member is
        /// set. InstanceIdentifier is copied out here so it stays readable after disposal, when
        /// FunctionDefinition becomes null.
        /// </summary>
        public FunctionDefinitionController(IFunctionDefinition functionDef, IFunctionEditorController functionEditorController)
        {
            InstanceIdentifier = functionDef.InstanceIdentifier;
            FunctionDefinition = functionDef;
            this.functionEditorController = functionEditorController;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool CalculateOverWholeSession
        {
            get { return FunctionDefinition.CalculateOverWholeSession; }
            set
            {
                // An equal value returns without writing or notifying, so assigning the current
                // value raises no PropertyChanged; the other notifying setters follow the same
                // pattern.
                if (FunctionDefinition.CalculateOverWholeSession == value)
                {
                    return;
                }

                FunctionDefinition.CalculateOverWholeSession = value;
                NotifyPropertyChanged(nameof(CalculateOverWholeSession));
            }
        }

        public double CalculationFrequency
        {
            get { return FunctionDefinition.CalculationModeInfoDefinition.Frequency; }
            set
            {
                // Frequency is a double, so the comparison goes through the Is extension rather
                // than ==; whenever Is reports a match, both the write and the notification are
                // skipped.
                if (FunctionDefinition.CalculationModeInfoDefinition.Frequency.Is(value))
                {
                    return;
                }

                FunctionDefinition.CalculationModeInfoDefinition.Frequency = value;
                NotifyPropertyChanged(nameof(CalculationFrequency));
            }
        }

        public CalculationMode CalculationMode
        {
            get { return FunctionDefinition.CalculationModeInfoDefinition.Mode; }
            set
            {
                if (FunctionDefinition.CalculationModeInfoDefinition.Mode == value)
                {
                    return;
                }

                FunctionDefinition.CalculationModeInfoDefinition.Mode = value;
                NotifyPropertyChanged(nameof(CalculationMode));
            }
        }

        /// <summary>
        /// Set only by the constructor and cleared to null on disposal; every pass-through property
        /// dereferences it, so they throw NullReferenceException once the controller is disposed.
        /// </summary>
        public IFunctionDefinition FunctionDefinition
        {
            get;
            private set;
        }

        public FunctionMode FunctionMode
        {
            get { return FunctionDefinition.FunctionMode; }
            set
            {
                if (FunctionDefinition.FunctionMode == value)
                {
                    return;
                }

                FunctionDefinition.FunctionMode = value;
                NotifyPropertyChanged(nameof(FunctionMode));
            }
        }

        public IFunctionImplementationDefinition ImplementationDefinition
        {
            get { return FunctionDefinition.ImplementationDefinition; }
        }

        public IEnumerable<string> InputParameterIdentifiers
        {
            get { return FunctionDefinition.InputParameterIdentifiers; }
        }

        public Guid InstanceIdentifier
        {
            get;
        }

        public bool InterpolateBetweenSamples
        {
            get { return FunctionDefinition.InterpolateBetweenSamples; }
            set
            {
                if (FunctionDefinition.InterpolateBetweenSamples == value)
                {
                    return;
                }

                FunctionDefinition.InterpolateBetweenSamples = value;
                NotifyPropertyChanged(nameof(InterpolateBetweenSamples));
            }
        }

        /// <summary>
        /// A plain flag with no change notification and no equality check, unlike IsDirty; nothing
        /// in this class reads it.
        /// </summary>
        public bool IsDeleted
        {
            get;
            set;
        }

        /// <summary>
        /// Raises PropertyChanged only on a real change, so setting true twice in a row notifies
        /// once.
        /// </summary>
        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                if (isDirty == value)
                {
                    return;
                }

                isDirty = value;
                NotifyPropertyChanged(nameof(IsDirty));
            }
        }

        public bool JoinGapsAroundNull
        {
            get { return FunctionDefinition.JoinGapsAroundNull; }
            set
            {
                if (FunctionDefinition.JoinGapsAroundNull == value)
                {
                    return;
                }

                FunctionDefinition.JoinGapsAroundNull = value;
                NotifyPropertyChanged(nameof(JoinGapsAroundNull));
            }
        }

        public string Name
        {
            get { return FunctionDefinition.Name; }
            set
            {
                if (FunctionDefinition.Name == value)
                {
                    return;
                }

                // Rejects a name that any definition listed by the editor controller already uses,
                // silently: no exception, no dirty flag, no notification. The comparison is
                // ordinal and case-sensitive, so renaming to "speed" succeeds when "Speed" exists.
                if (functionEditorController.FunctionDefinitions.Any(p => p.Name == value))
                {
                    return;
                }

                // Captured before the write so the output parameter check below can compare
                // against the previous name.
                var oldName = FunctionDefinition.Name;

                FunctionDefinition.Name = value;

                // Only the first output parameter follows the rename, and only if its name
                // equalled the old function name. Renaming "Speed" to "Velocity" turns an output
                // named "Speed" into "Velocity" but leaves one named "Out1" alone. The ?. covers a
                // null parameter sequence.
                var param = OutputParameterDefinitions?.FirstOrDefault();
                if(param != null && param.Name == oldName)
                {
                    param.Name = FunctionDefinition.Name;
                }

                // Among the setters here, only Name marks the controller dirty, and the IsDirty
                // notification is raised before the one for Name.
                IsDirty = true;
                NotifyPropertyChanged(nameof(Name));
            }
        }

        public IEnumerable<IFunctionOutputParameterDefinition> OutputParameterDefinitions
        {
            get { return FunctionDefinition.OutputParameterDefinitions; }
        }

        public bool StoreInSession
        {
            get { return FunctionDefinition.StoreInSession; }
            set
            {
                if (FunctionDefinition.StoreInSession == value)
                {
                    return;
                }

                FunctionDefinition.StoreInSession = value;
                NotifyPropertyChanged(nameof(StoreInSession));
            }
        }

        /// <summary>
        /// The CallerMemberName default lets code inside a property omit the name, though the
        /// setters here pass nameof explicitly. With no subscribers, the ?. makes the call a no-op.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        public void NotifyPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null
        )
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Releases only the reference to the definition; the definition itself is not disposed
        /// here.
        /// </summary>
        protected override void OnDisposeManagedResources()
        {
            FunctionDefinition = null;
        }
    }
}
