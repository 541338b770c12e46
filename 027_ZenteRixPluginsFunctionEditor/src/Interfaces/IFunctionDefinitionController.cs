/*
 * Describes a function definition held for editing: the wrapped definition and implementation,
 * calculation and storage settings, input and output parameters, and edit-state flags, with change
 * notification and disposal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Plugins.FunctionEditor.Interfaces
{
    internal interface IFunctionDefinitionController : IDisposable, INotifyPropertyChanged
    {
        bool CalculateOverWholeSession { get; set; }
        double CalculationFrequency { get; set; }
        CalculationMode CalculationMode { get; set; }
        IFunctionDefinition FunctionDefinition { get; }
        FunctionMode FunctionMode { get; set; }
        IFunctionImplementationDefinition ImplementationDefinition { get; }
        IEnumerable<string> InputParameterIdentifiers { get; }
        /// <summary>
        /// Guid identity of this controller instance, kept apart from Name, which can be changed.
        /// </summary>
        Guid InstanceIdentifier { get; }
        bool InterpolateBetweenSamples { get; set; }
        bool IsDirty { get; set; }
        bool JoinGapsAroundNull { get; set; }
        string Name { get; set; }
        IEnumerable<IFunctionOutputParameterDefinition> OutputParameterDefinitions { get; }
        bool StoreInSession { get; set; }
        bool IsDeleted { get; set; }
    }
}
