/*
 * MEF export attribute that publishes a class under the IDataService contract and exposes its Name
 * as export metadata.
 */
using System;
using System.ComponentModel.Composition;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

[MetadataAttribute]
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public sealed class DataServiceAttribute : ExportAttribute
{
    public DataServiceAttribute() : base(typeof(IDataService)) { }

    public string Name { get; set; }
}
