/*
 * MEF export attribute that publishes a class under the IDataServiceSettingsUI contract, with Name
 * as metadata, once per class.
 */
using System;
using System.ComponentModel.Composition;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

[MetadataAttribute]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public sealed class DataServiceUIAttribute : ExportAttribute
{
    public DataServiceUIAttribute() : base(typeof(IDataServiceSettingsUI)) { }

    public string Name { get; set; }
}
