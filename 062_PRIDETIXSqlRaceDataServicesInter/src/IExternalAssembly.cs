/*
 * MEF-exported contract for an assembly wrapper; LoadAssembly returns a wrapper whose Models list
 * that assembly's model descriptors.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;

namespace PRIDETIX.SqlRace.DataServices.Interfaces;

[InheritedExport]
public interface IExternalAssembly
{
    string FullName { get; }
    string ShortName { get; }

    IEnumerable<IModelDescriptor> Models { get; }

    IExternalAssembly LoadAssembly(Assembly assembly);
}
